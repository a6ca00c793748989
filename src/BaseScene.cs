using UnityEngine;

/// <summary>
/// The root component of a scene (the map, the game screen). SceneManager calls Init once the scene
/// has loaded and started, and Destroy before it loads the next one.
/// </summary>
public abstract class BaseScene : MessageHandler
{
	public virtual void Start()
	{
		// The scene root becomes the current scene as soon as it starts, so popups spawned from
		// here on are parented to it and the camera looks at it.
		SceneManager.inst.SetCurrentScene(gameObject);
	}

	public virtual void Update()
	{
	}

	public virtual void Init()
	{
	}

	public virtual void Destroy()
	{
	}

	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		return false;
	}

	/// <summary>
	/// Reads the touches, or the mouse when there are none, and hands each one to the five-argument
	/// ProcessInput. True when any of them was used.
	/// </summary>
	public bool ProcessInput()
	{
		if (Input.touchCount > 0)
		{
			bool used = false;
			foreach (Touch touch in Input.touches)
			{
				bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				used |= ProcessInput(touch.phase == TouchPhase.Began, !released, released, touch.position, touch.fingerId);
			}
			return used;
		}

		return ProcessInput(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition, 0);
	}

	public Ray GetRay(Vector2 screenPosition)
	{
		return Camera.main.ScreenPointToRay(screenPosition);
	}
}
