using System.Collections.Generic;
using UnityEngine;
using GameScenes;
using HutongGames.PlayMaker.Actions;

/// <summary>
/// The bridge between the in-game tutorials, which PlayMaker FSMs run, and the game screen: it
/// tells the FSMs when the game screen opens, answers their conditions, and holds the input they
/// require (a move between two tiles, or one HUD button) while every other input is refused.
/// </summary>
public class TutorialEventManager
{
	/// <summary>
	/// Sent to the FSMs when the game screen has shown its GUI and play is about to start.
	/// </summary>
	private const string ENTER_GAME_SCENE_EVENT = "EnterGameScene";
	private const string SHOWN_KEY = "InGameTutorialShown_";
	private const string BUTTON_USED_KEY = "TutorialButtonUsed_";

	private static TutorialEventManager instance;

	public static TutorialEventManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TutorialEventManager();
			}
			return instance;
		}
	}

	private bool isBoardInputEnabled = true;
	private readonly List<string> requiredBoardInputs = new List<string>();
	private int receivedBoardInputCount;
	private bool isReceivedCorrectBoardInput;
	private string requiredButtonInput;
	private bool isReceivedCorrectButtonInput;

	/// <summary>
	/// Safe to call on every start of the game screen: the listener is added once.
	/// </summary>
	public void BindGameSceneManagerEvents()
	{
		GameSceneManager scene = GameSceneManager.inst;
		if (scene == null || scene.OnEnterGameSceneEvent == null)
		{
			return;
		}

		scene.OnEnterGameSceneEvent.RemoveListener(onEnterGameScene);
		scene.OnEnterGameSceneEvent.AddListener(onEnterGameScene);
	}

	private void onEnterGameScene()
	{
		if (TutorialManager.inst != null)
		{
			TutorialManager.inst.RequestStartGameBoosters();
		}

		if (FSMEventManager.Instance != null)
		{
			FSMEventManager.Instance.SendEvent(ENTER_GAME_SCENE_EVENT);
		}
	}

	/// <summary>
	/// A new level starts with the board open and nothing required.
	/// </summary>
	public void ResetEnableInGameTutorial()
	{
		isBoardInputEnabled = true;
		ResetRequireInputForTutorial();
		requiredButtonInput = null;
		isReceivedCorrectButtonInput = false;
	}

	public void SetEnableBoardGameInput(bool enable)
	{
		isBoardInputEnabled = enable;
	}

	/// <summary>
	/// The next move must go from the first tile to the second.
	/// </summary>
	public void AddReqquireBoardInput(string fromTileName, string toTileName)
	{
		requiredBoardInputs.Clear();
		requiredBoardInputs.Add(fromTileName);
		requiredBoardInputs.Add(toTileName);
		receivedBoardInputCount = 0;
		isReceivedCorrectBoardInput = false;
	}

	/// <summary>
	/// Called for the tile under the finger on each frame of a touch. With a required move only its
	/// tiles are taken, in order; the tile reached last stays valid while the finger rests on it.
	/// </summary>
	public bool IsGameBoardInputValid(string tileName)
	{
		if (!isBoardInputEnabled)
		{
			return false;
		}

		if (requiredBoardInputs.Count == 0)
		{
			return true;
		}

		if (receivedBoardInputCount < requiredBoardInputs.Count && requiredBoardInputs[receivedBoardInputCount] == tileName)
		{
			receivedBoardInputCount++;
			if (receivedBoardInputCount == requiredBoardInputs.Count)
			{
				isReceivedCorrectBoardInput = true;
			}
			return true;
		}

		return receivedBoardInputCount > 0 && requiredBoardInputs[receivedBoardInputCount - 1] == tileName;
	}

	public bool IsRecieveCorrectBoardInput()
	{
		return isReceivedCorrectBoardInput;
	}

	public void ResetRequireInputForTutorial()
	{
		requiredBoardInputs.Clear();
		receivedBoardInputCount = 0;
		isReceivedCorrectBoardInput = false;
	}

	public void AddReqquireButtonInput(string buttonName)
	{
		requiredButtonInput = buttonName;
		isReceivedCorrectButtonInput = false;
	}

	/// <summary>
	/// With a required button only that one is valid. cleanTrigger marks the press as used: it
	/// fulfils the requirement (which ends) and is remembered as that button's use.
	/// </summary>
	public bool IsInputButtonValid(string buttonName, bool cleanTrigger = false)
	{
		if (!string.IsNullOrEmpty(requiredButtonInput) && requiredButtonInput != buttonName)
		{
			return false;
		}

		if (cleanTrigger)
		{
			PlayerPrefs.SetInt(BUTTON_USED_KEY + buttonName, 1);
			if (!string.IsNullOrEmpty(requiredButtonInput))
			{
				requiredButtonInput = null;
				isReceivedCorrectButtonInput = true;
			}
		}
		return true;
	}

	public bool IsRecieveCorrectButtonInput()
	{
		return isReceivedCorrectButtonInput;
	}

	/// <summary>
	/// True when the level and the player's items meet every condition and the tutorial named
	/// tutorialName has not been shown yet (shown again when TutorialManager.IsAlwaysShow); it then
	/// counts as shown.
	/// </summary>
	public bool CheckInGameTutorialCondition(SelectInGameTutorialAction.StickType stickType,
		SelectInGameTutorialAction.LevelObjectiveType objectiveType,
		SelectInGameTutorialAction.ActivateStickStatus activateStick,
		SelectInGameTutorialAction.RequireGizmo requireGizmo,
		SelectInGameTutorialAction.CheckMoveCondition moveCondition,
		SelectInGameTutorialAction.ActiveGizmoStatus activeGizmo,
		SelectInGameTutorialAction.StarRequire starRequire,
		string tutorialName)
	{
		if (!TutorialManager.IsAlwaysShow && PlayerPrefs.GetInt(SHOWN_KEY + tutorialName, 0) == 1)
		{
			return false;
		}

		TALRORALevelData level = GameSceneManager.inst != null ? GameSceneManager.inst.CurrentLevelData : null;
		if (level == null)
		{
			return false;
		}

		if (objectiveType != SelectInGameTutorialAction.LevelObjectiveType.Any && objectiveType.ToString() != level.objective.ToString())
		{
			return false;
		}

		if (!isStickConditionMet(stickType, activateStick) || !isGizmoConditionMet(requireGizmo, activeGizmo))
		{
			return false;
		}

		if (starRequire != SelectInGameTutorialAction.StarRequire.Any && CollectiveManager.GetLevelStar(level.id) > (int)starRequire)
		{
			return false;
		}

		if (moveCondition != null && moveCondition.IsCheckMove && !isMoveConditionMet(moveCondition, level))
		{
			return false;
		}

		PlayerPrefs.SetInt(SHOWN_KEY + tutorialName, 1);
		return true;
	}

	/// <summary>
	/// Stick_Green names the item GreenStick, and so on. Whether it was activated before is the
	/// record of its HUD button ("Stick") being used.
	/// </summary>
	private bool isStickConditionMet(SelectInGameTutorialAction.StickType stickType, SelectInGameTutorialAction.ActivateStickStatus activateStick)
	{
		if (stickType != SelectInGameTutorialAction.StickType.Any)
		{
			string[] parts = stickType.ToString().Split('_');
			string stickId = parts[1] + parts[0];
			bool isEquipped = false;
			foreach (Inventory.Item item in InventoryManager.Instance.PlayerInventory.RechargableItems())
			{
				if (item.IsEquipped && item.Id == stickId)
				{
					isEquipped = true;
				}
			}
			if (!isEquipped)
			{
				return false;
			}
		}

		return isActivationMet(activateStick == SelectInGameTutorialAction.ActivateStickStatus.Any, activateStick == SelectInGameTutorialAction.ActivateStickStatus.AlreadyActivate, "Stick");
	}

	private bool isGizmoConditionMet(SelectInGameTutorialAction.RequireGizmo requireGizmo, SelectInGameTutorialAction.ActiveGizmoStatus activeGizmo)
	{
		if (requireGizmo != SelectInGameTutorialAction.RequireGizmo.Any)
		{
			bool isEquipped = false;
			foreach (Inventory.Item item in InventoryManager.Instance.PlayerInventory.ConsumableItems())
			{
				if (item.IsEquipped)
				{
					isEquipped = true;
				}
			}
			if (isEquipped != (requireGizmo == SelectInGameTutorialAction.RequireGizmo.Equip))
			{
				return false;
			}
		}

		return isActivationMet(activeGizmo == SelectInGameTutorialAction.ActiveGizmoStatus.Any, activeGizmo == SelectInGameTutorialAction.ActiveGizmoStatus.AlreadyActivate, "Gizmo");
	}

	private bool isActivationMet(bool isAny, bool requireActivated, string buttonName)
	{
		if (isAny)
		{
			return true;
		}
		bool isActivated = PlayerPrefs.GetInt(BUTTON_USED_KEY + buttonName, 0) == 1;
		return isActivated == requireActivated;
	}

	/// <summary>
	/// The moves (or seconds) left, as a share of the level's, must be at most the given percent;
	/// compared with the objective, the share of the goals still to do must also be larger.
	/// </summary>
	private bool isMoveConditionMet(SelectInGameTutorialAction.CheckMoveCondition condition, TALRORALevelData level)
	{
		if (level.objConfig <= 0)
		{
			return false;
		}

		float movePercent = 100f * GameSceneManager.GameConstraint / level.objConfig;
		if (movePercent > condition.MovePercentLessOrEqualThan)
		{
			return false;
		}

		if (!condition.IsCompareWithObjective)
		{
			return true;
		}

		int required = 0;
		int remaining = 0;
		List<int> collected = GameSceneManager.GameTarget;
		for (int i = 0; i < level.targetNumber.Count; i++)
		{
			int done = i < collected.Count ? collected[i] : 0;
			required += level.targetNumber[i];
			remaining += Mathf.Clamp(level.targetNumber[i] - done, 0, level.targetNumber[i]);
		}
		return required > 0 && 100f * remaining / required > movePercent;
	}
}
