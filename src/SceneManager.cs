using System.Collections;
using UnityEngine;

/// <summary>
/// Loads scenes by name, keeps the current scene's root, moves the camera with it and hands each
/// message to every live MessageHandler. Its object is kept across loads.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public enum ScenceState
	{
		Normal,
		Loading,
	}

	// Message addresses by scene state.
	public enum SceneState
	{
		GameState = MessageDefinition.GAMESCENE_MANAGER,
	}

	public static SceneManager inst;

	// The longest time a load waits for the scene's popups to close.
	private const float FadeOutTime = 1.5f;

	// A second layer that the debug popup shows or hides.
	public GameObject pass2;

	// The loading overlay: a load shows it over the scenes and removes it once the new scene has
	// started; it goes when its remove animation has played. Without a prefab no overlay is shown.
	public JungleMiniLoader miniLoaderPrefab;
	private JungleMiniLoader miniLoader;

	public ScenceState state { get; private set; }

	/// <summary>
	/// The root of the current scene: its BaseScene's object, or the object named after the scene.
	/// Popups are parented to it, and its position is the lower left corner of what the camera shows.
	/// </summary>
	public GameObject currentScene { get; private set; }

	public string currentSceneName
	{
		get { return Application.loadedLevelName; }
	}

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
		state = ScenceState.Normal;
		currentScene = gameObject;
	}

	public void LoadScene(string sceneName)
	{
		LoadScene(0, sceneName, false, false);
	}

	public void LoadScene(string sceneName, bool isHolding)
	{
		LoadScene(0, sceneName, isHolding, false);
	}

	public void LoadScene(string sceneName, bool isHolding, bool isRealMaterial)
	{
		LoadScene(0, sceneName, isHolding, isRealMaterial);
	}

	public void LoadScene(SceneID scene, bool isHolding, bool isRealMaterial)
	{
		LoadScene(0, scene.ToString(), isHolding, isRealMaterial);
	}

	/// <summary>
	/// Leaves the current scene after delay seconds and loads sceneName; "LevelSelect" is the map of the
	/// last world the player has reached. isHolding and isRealMaterial shape the loading overlay, which
	/// nothing here draws. A request made while a load is running is dropped.
	/// </summary>
	public void LoadScene(int delay, string sceneName, bool isHolding, bool isRealMaterial)
	{
		if (state == ScenceState.Loading)
		{
			return;
		}

		if (sceneName == "LevelSelect")
		{
			sceneName = "LevelSelect" + lastUnlockedWorldId();
		}

		state = ScenceState.Loading;
		StartCoroutine(loadScene(sceneName, delay));
	}

	IEnumerator loadScene(string sceneName, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		if (miniLoader == null && miniLoaderPrefab != null)
		{
			miniLoader = (JungleMiniLoader)Instantiate(miniLoaderPrefab);
			DontDestroyOnLoad(miniLoader.gameObject);
		}

		// The loading overlay fades in over the scene first, and the scene's popups (they go with the
		// scene) close meanwhile, for at most FadeOutTime.
		if (PopupInSceneManager.inst != null && !PopupInSceneManager.inst.IsClean())
		{
			PopupInSceneManager.inst.DespawnAllPopup();
		}
		float fadeEnd = Time.time + FadeOutTime;
		while (PopupInSceneManager.inst != null && !PopupInSceneManager.inst.IsClean() && Time.time < fadeEnd)
		{
			yield return null;
		}
		// The canvas popups that the scene opened close with it, and none that it hid comes back in the next.
		PopupManager_uGUI.inst.DespawnAllPopup();
		PopupManager_uGUI.inst.ClearHideStacks();

		// The level loads at the end of a frame; the new scene's objects have had their Start when
		// this goes on in a later frame. An unknown name is logged and leaves the scene as it is.
		Application.LoadLevel(sceneName);
		if (!Application.isLoadingLevel)
		{
			state = ScenceState.Normal;
			yield break;
		}

		BaseScene leaving = currentScene != null ? currentScene.GetComponent<BaseScene>() : null;
		if (leaving != null)
		{
			leaving.Destroy();
		}

		do
		{
			yield return null;
		} while (Application.isLoadingLevel);

		BaseScene scene = FindObjectOfType<BaseScene>();
		GameObject root = scene != null ? scene.gameObject : GameObject.Find(sceneName);
		if (root != null)
		{
			SetCurrentScene(root);
		}
		state = ScenceState.Normal;

		if (scene != null)
		{
			scene.Init();
		}

		if (miniLoader != null)
		{
			miniLoader.ChangeState(JungleMiniLoader.MiniloaderState.Removing);
			while (miniLoader != null && !miniLoader.IsReadyToBeDestroyed())
			{
				yield return null;
			}
			if (miniLoader != null)
			{
				Destroy(miniLoader.gameObject);
			}
			miniLoader = null;
		}
	}

	// The map of the world the player has reached.
	private int lastUnlockedWorldId()
	{
		return UserProgressHandler.GetInstance().Controller.GetLastUnlocedkWorldId();
	}

	public void SetCurrentScene(GameObject scene)
	{
		currentScene = scene;
		OnChangeCameraPosition();
	}

	public bool IsFading()
	{
		return state == ScenceState.Loading;
	}

	public JungleMiniLoader GetMiniloader()
	{
		return FindObjectOfType<JungleMiniLoader>();
	}

	public void SetCameraPosition(Vector3 position)
	{
		currentScene.transform.position = position;
		OnChangeCameraPosition();
	}

	public void TranslateCamera(Vector2 translation)
	{
		TranslateCamera((Vector3)translation);
	}

	public void TranslateCamera(Vector3 translation)
	{
		currentScene.transform.position += translation;
		OnChangeCameraPosition();
	}

	/// <summary>
	/// Puts the main camera over the middle of the screen-sized area whose lower left corner is the
	/// current scene's root.
	/// </summary>
	public void OnChangeCameraPosition()
	{
		Camera camera = Camera.main;
		if (camera == null || currentScene == null)
		{
			return;
		}

		Vector3 corner = currentScene.transform.position;
		camera.transform.position = new Vector3(corner.x + Screen.width / 2f, corner.y + Screen.height / 2f, camera.transform.position.z);
	}

	/// <summary>
	/// Hands the message to every live MessageHandler at once; each one checks To itself.
	/// </summary>
	public void PushMessageData(MessageData data)
	{
		foreach (MessageHandler handler in FindObjectsOfType<MessageHandler>())
		{
			handler.MessageReciever(data);
		}
	}
}
