using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using GameScenes;
using GameScenes.Data.Board;

/// <summary>
/// Runs the scripted tutorials of the game screen. A tutorial is a stage of the tutorial data,
/// named "Level&lt;id&gt;GamePlay" for a level's first play or after a booster type for that
/// booster, and runs its phases in order:
/// - a ControlInputPhase (or plain TutorialPhase) lets the board take only its listed tiles and
///   ends when the move ends on its TargetCondition tile (PushEvent);
/// - an InstructionPhase shows its guides and ends at the next tap;
/// - an AnimationControlPhase sets the bool StateName on the guide PrefabName and ends once that
///   guide's animator has reached the state TargetCondition;
/// - a GameplayCommandPhase turns cube combining off (DisableCombineCube) or on, and goes on;
/// - a DestroyAnimationPhase removes the guide PrefabToDestroy, and goes on.
/// Guides stay until a phase removes them or the tutorial ends. Commands for the game screen are
/// left in OutputMessageList, which the game screen reads and clears each frame.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private const string TUTORIAL_DATA_FILE = "TutorialData.xml";

	public static TutorialManager inst;

	/// <summary>
	/// Shows a level's tutorial on every play, not only on the first.
	/// </summary>
	public static bool IsAlwaysShow = false;

	/// <summary>
	/// The guide prefabs (hands, arrows, bubbles, pictures), each named as the data names it.
	/// </summary>
	public Transform[] tutorialPrefabs;

	[XmlRoot("TutorialData")]
	public class TutorialData
	{
		[XmlElement("Stage")]
		public List<TutorialStage> Stages = new List<TutorialStage>();
	}

	public class TutorialStage
	{
		[XmlAttribute]
		public string Name;

		[XmlArrayItem("TutorialPhase", typeof(TutorialPhase))]
		[XmlArrayItem("ControlInputPhase", typeof(ControlInputPhase))]
		[XmlArrayItem("InstructionPhase", typeof(InstructionPhase))]
		[XmlArrayItem("AnimationControlPhase", typeof(AnimationControlPhase))]
		[XmlArrayItem("GameplayCommandPhase", typeof(GameplayCommandPhase))]
		[XmlArrayItem("DestroyAnimationPhase", typeof(DestroyAnimationPhase))]
		public List<TutorialPhase> Phases = new List<TutorialPhase>();
	}

	public List<MessageData> OutputMessageList { get; private set; }

	private Dictionary<string, TutorialStage> stages;
	private TutorialStage currentStage;
	private TutorialPhase currentPhase;
	private int phaseIndex;
	private BoardData currentBoardData;
	private Action onTutorialEnd;
	private bool isCombineDisabled;
	private bool isStartBoosterPending;
	private bool isGuideHidden;
	private readonly List<TutorialPrefabData> guides = new List<TutorialPrefabData>();

	void Awake()
	{
		inst = this;
		OutputMessageList = new List<MessageData>();
	}

	void OnDestroy()
	{
		if (inst == this)
		{
			inst = null;
		}
	}

	private void loadTutorialData()
	{
		stages = new Dictionary<string, TutorialStage>();
		string xml = FileManager.LoadAppFile(TUTORIAL_DATA_FILE);
		if (string.IsNullOrEmpty(xml))
		{
			return;
		}

		TutorialData data = XML.DeserializeObject<TutorialData>(xml);
		foreach (TutorialStage stage in data.Stages)
		{
			stages[stage.Name] = stage;
		}
	}

	public bool IsOn()
	{
		return currentStage != null;
	}

	/// <summary>
	/// False when there is no such tutorial, or another one is running; onEnd is then not called.
	/// </summary>
	public bool StartTutorial(string stageName, BoardData boardData, Action onEnd = null)
	{
		if (stages == null)
		{
			loadTutorialData();
		}

		TutorialStage stage;
		if (IsOn() || !stages.TryGetValue(stageName, out stage) || stage.Phases.Count == 0)
		{
			return false;
		}

		currentStage = stage;
		currentBoardData = boardData;
		onTutorialEnd = onEnd;
		phaseIndex = -1;
		isGuideHidden = false;
		nextPhase();
		return true;
	}

	/// <summary>
	/// While a tutorial runs, the board takes only what the current phase of that stage allows;
	/// anything else (and other stages) is free.
	/// </summary>
	public bool IsInputValid(string stageName, string inputName)
	{
		if (!IsOn() || currentStage.Name != stageName)
		{
			return true;
		}
		return currentPhase.IsInputValid(stageName, inputName);
	}

	/// <summary>
	/// A finished move (its last tile). True when it is accepted: no tutorial of that stage runs, or
	/// it meets the current phase's target, which ends the phase.
	/// </summary>
	public bool PushEvent(string stageName, string eventName)
	{
		if (!IsOn() || currentStage.Name != stageName)
		{
			return true;
		}

		if (!currentPhase.CheckTargetCondition(stageName, eventName))
		{
			return false;
		}

		nextPhase();
		return true;
	}

	/// <summary>
	/// Instruction and animation phases take every touch, and a tap ends an instruction.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (!IsOn())
		{
			return false;
		}

		if (currentPhase is InstructionPhase)
		{
			if (released)
			{
				nextPhase();
			}
			return true;
		}

		return currentPhase is AnimationControlPhase;
	}

	/// <summary>
	/// The guides go while the player drags, so they do not cover the board.
	/// </summary>
	public void HideGuide()
	{
		isGuideHidden = true;
		setGuidesActive(false);
	}

	public void ShowGuide()
	{
		isGuideHidden = false;
		setGuidesActive(true);
	}

	public void ClearTutorialMessage()
	{
		OutputMessageList.Clear();
	}

	/// <summary>
	/// Asks the game screen to place the start boosters: now, or when the running tutorial ends.
	/// </summary>
	public void RequestStartGameBoosters()
	{
		if (IsOn())
		{
			isStartBoosterPending = true;
			return;
		}
		pushCommand(GameSceneCommandEvent.StartSpawnBriefBooster);
	}

	void Update()
	{
		AnimationControlPhase animationPhase = currentPhase as AnimationControlPhase;
		if (!IsOn() || animationPhase == null)
		{
			return;
		}

		Transform guide = findGuide(animationPhase.PrefabName);
		if (guide == null)
		{
			nextPhase();
			return;
		}

		animationPhase.Update(guide);
		if (animationPhase.CheckIsAnimationPlay(guide))
		{
			nextPhase();
		}
	}

	/// <summary>
	/// Runs phases that finish at once (commands, removals) until one that waits, or the end.
	/// </summary>
	private void nextPhase()
	{
		while (true)
		{
			phaseIndex++;
			if (phaseIndex >= currentStage.Phases.Count)
			{
				endTutorial();
				return;
			}

			currentPhase = currentStage.Phases[phaseIndex];
			currentPhase.ResetPhase();
			currentPhase.IsReady = true;
			foreach (TutorialAnimation animation in currentPhase.ShowingObjectList)
			{
				showGuide(animation);
			}

			GameplayCommandPhase commandPhase = currentPhase as GameplayCommandPhase;
			if (commandPhase != null)
			{
				isCombineDisabled = commandPhase.DisableCombineCube;
				pushCommand(commandPhase.DisableCombineCube ? GameSceneCommandEvent.DisableCubeCombine : GameSceneCommandEvent.EnableCubeCombine);
				continue;
			}

			DestroyAnimationPhase destroyPhase = currentPhase as DestroyAnimationPhase;
			if (destroyPhase != null)
			{
				removeGuide(destroyPhase.PrefabToDestroy);
				continue;
			}

			AnimationControlPhase animationPhase = currentPhase as AnimationControlPhase;
			if (animationPhase != null)
			{
				Transform guide = findGuide(animationPhase.PrefabName);
				Animator animator = guide != null ? guide.GetComponent<Animator>() : null;
				if (animator != null)
				{
					animator.SetBool(animationPhase.StateName, true);
				}
				return;
			}

			// A phase that waits for a move on the board needs the game running: only then does the
			// board take input and resolve the move.
			if (!(currentPhase is InstructionPhase) && GameSceneManager.inst != null && !GameSceneManager.IsRunning)
			{
				GameSceneManager.inst.Resume();
			}
			return;
		}
	}

	private void endTutorial()
	{
		while (guides.Count > 0)
		{
			removeGuide(guides[0].Name);
		}

		if (isCombineDisabled)
		{
			isCombineDisabled = false;
			pushCommand(GameSceneCommandEvent.EnableCubeCombine);
		}

		currentStage = null;
		currentPhase = null;
		currentBoardData = null;

		if (isStartBoosterPending)
		{
			isStartBoosterPending = false;
			pushCommand(GameSceneCommandEvent.StartSpawnBriefBooster);
		}

		Action onEnd = onTutorialEnd;
		onTutorialEnd = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	private void pushCommand(GameSceneCommandEvent command)
	{
		MessageData message = new MessageData();
		message.From = MessageDefinition.TUTORIAL_MANAGER;
		message.To = MessageDefinition.GAMESCENE_MANAGER;
		message.EventType = (int)command;
		OutputMessageList.Add(message);
	}

	private Transform findPrefab(string prefabName)
	{
		if (tutorialPrefabs == null)
		{
			return null;
		}

		foreach (Transform prefab in tutorialPrefabs)
		{
			if (prefab != null && prefab.name == prefabName)
			{
				return prefab;
			}
		}
		return null;
	}

	private Transform findGuide(string guideName)
	{
		TutorialPrefabData guide = guides.Find(g => g.Name == guideName);
		return guide != null ? guide.PrefabObject : null;
	}

	private void showGuide(TutorialAnimation animation)
	{
		bool isScreenGuide = animation.AnimType == TutorialAnimType.Popup || animation.AnimType == TutorialAnimType.Sprite;
		string guideName = isScreenGuide ? animation.SpriteType.ToString() : animation.Prefab.Name;

		Transform guide = findGuide(guideName);
		if (animation.AnimType != TutorialAnimType.PlayStateAnimationOnly)
		{
			if (guide == null)
			{
				Transform prefab = findPrefab(guideName);
				if (prefab == null)
				{
					Debug.LogWarning("TutorialManager: no guide prefab " + guideName);
					return;
				}

				guide = Instantiate<Transform>(prefab, transform);
				guide.name = guideName;
				guides.Add(new TutorialPrefabData { Name = guideName, Position = animation.Prefab.Position, PositionType = animation.Prefab.PositionType, PrefabObject = guide });
			}

			if (isScreenGuide)
			{
				guide.position = getScreenAnchor(animation.ScreenPosition) + animation.Prefab.Position;
			}
			else
			{
				placeGuide(guide, animation.Prefab);
			}
			guide.gameObject.SetActive(!isGuideHidden);
		}

		if (guide != null && !string.IsNullOrEmpty(animation.StateName))
		{
			Animator animator = guide.GetComponent<Animator>();
			if (animator != null)
			{
				animator.Play(animation.StateName);
			}
		}
	}

	private void placeGuide(Transform guide, TutorialPrefabData data)
	{
		switch (data.PositionType)
		{
		case TutorialPrefabPositionType.LocalPosition:
			guide.localPosition = data.Position;
			break;
		case TutorialPrefabPositionType.WorldPosition:
			guide.position = data.Position;
			break;
		case TutorialPrefabPositionType.BoardPosition:
		case TutorialPrefabPositionType.BoardPositionFlipX:
			// Position x and y name the tile (column, row); z is kept as the depth.
			Vector3 tilePosition = currentBoardData.TileList[(int)data.Position.y][(int)data.Position.x].GlobalPositionInScene;
			guide.position = new Vector3(tilePosition.x, tilePosition.y, data.Position.z);
			Vector3 scale = guide.localScale;
			scale.x = Mathf.Abs(scale.x) * (data.PositionType == TutorialPrefabPositionType.BoardPositionFlipX ? -1f : 1f);
			guide.localScale = scale;
			break;
		}
	}

	private Vector3 getScreenAnchor(TutorialAnimPositionType anchor)
	{
		Vector3 screenPoint;
		switch (anchor)
		{
		case TutorialAnimPositionType.BottomLeft:
			screenPoint = new Vector3(0f, 0f, 0f);
			break;
		case TutorialAnimPositionType.TopLeft:
			screenPoint = new Vector3(0f, Screen.height, 0f);
			break;
		default:
			screenPoint = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			break;
		}

		Vector3 world = Camera.main.ScreenToWorldPoint(screenPoint);
		return new Vector3(world.x, world.y, 0f);
	}

	private void removeGuide(string guideName)
	{
		TutorialPrefabData guide = guides.Find(g => g.Name == guideName);
		if (guide == null)
		{
			return;
		}

		guides.Remove(guide);
		if (guide.PrefabObject != null)
		{
			Destroy(guide.PrefabObject.gameObject);
		}
	}

	private void setGuidesActive(bool active)
	{
		foreach (TutorialPrefabData guide in guides)
		{
			if (guide.PrefabObject != null)
			{
				guide.PrefabObject.gameObject.SetActive(active);
			}
		}
	}
}
