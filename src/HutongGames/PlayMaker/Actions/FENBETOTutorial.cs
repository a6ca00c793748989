/*
 * PlayMaker state actions that drive in-game tutorials through TutorialEventManager. One action
 * hands its inspector filters to the manager and branches to TrueEvent or FalseEvent, and another
 * locks or unlocks board input. Two others register the move or UI button the player must use,
 * then poll the manager every frame and fire TrueEvent once it reports that input. The last one
 * removes the owner's RectTransform from the uGUI popup stacks.
 */
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;
	using TALLANOR;
	
	[ActionCategory("JewelCubes")]
	[Tooltip("Use to Add Condition before forward to a correct Ingame Tutorial")]
	public class SelectInGameTutorialAction : FsmStateAction
	{
		public enum StickType
		{
			Stick_Green,
			Stick_Blue,
			Stick_Orange,
			Stick_Pink,
			Stick_Violet,
			Stick_Yellow,
			Stick_Red,
			Any
		}
		
		public enum LevelObjectiveType
		{
			DestroyGel,
			DropToBottom,
			ReachScore,
			DestroyCube,
			DefeatBoss,
			Multiple,
			Any
		}
		
		public enum ActivateStickStatus
		{
			AlreadyActivate,
			NeverActivateBefore,
			Any
		}
		
		public enum ActiveGizmoStatus
		{
			AlreadyActivate,
			NeverActivateBefore,
			Any
		}

		public enum RequireGizmo
		{
			Equip,
			NotEquip,
			Any
		}

		public enum StarRequire
		{
			Any,
			OneStar,
			TwoStar,
			ThreeStar

		}
		
		[Tooltip("Event To Forwad to if All condition meet requirement.")]
		[RequiredField]
		public FsmEvent TrueEvent;
		[Tooltip("Event To Forwad to if All condition meet requirement.")]
		public FsmEvent FalseEvent;
		
		[RequiredField]
		public StickType RequireStickType;
		[RequiredField]
		public LevelObjectiveType RequireLevelType;
		[RequiredField]
		public ActivateStickStatus RequireActivateStick;
		[RequiredField]
		public RequireGizmo GizmoEquipStatus;
		[RequiredField]
		public FsmString Name;

		[RequiredField]
		public ActiveGizmoStatus RequireActiveGizmoStatus;

		[RequiredField]
		public StarRequire RequireStarLessOrEqualThan;
		
		public CheckMoveCondition MoveConstrainCondition;

		public class CheckMoveCondition
		{
			public bool IsCheckMove;
			public int MovePercentLessOrEqualThan;
			public bool IsCompareWithObjective;
		}
		
		/// <summary>
		/// Only TrueEvent and the stick filter are reset; the other filters keep their values, so
		/// on a fresh action they hold each enum's first member, for example DestroyGel and Equip,
		/// while the star filter starts at Any.
		/// </summary>
		public override void Reset()
		{
			TrueEvent = null;
			RequireStickType = SelectInGameTutorialAction.StickType.Any;
		}

		/// <summary>
		/// When the conditions fail and FalseEvent is empty, no event is sent, so no transition
		/// happens from here.
		/// </summary>
		public override void OnEnter()
		{
			 if (checkAllCondition())
			 {
				 Fsm.Event(TrueEvent);
			}
			 else
				 if (FalseEvent != null)
					 Fsm.Event(FalseEvent);

		}

		public override void OnUpdate()
		{
		}
		
		private bool checkAllCondition()
		{
			// TrueEvent's name is passed as well, so TrueEvent must be set; the manager's result
			// is returned unchanged.
			if (TutorialEventManager.Instance.CheckInGameTutorialCondition(RequireStickType, RequireLevelType, RequireActivateStick, GizmoEquipStatus, MoveConstrainCondition, RequireActiveGizmoStatus, RequireStarLessOrEqualThan, TrueEvent.Name))
				return true;
			else
				return false;
		}
	}
	
	[ActionCategory("JewelCubes")]
	[Tooltip("Enable Tutorial to Lock or Unlock Gameboard input")]
	public class StartRecieveInputTutorialAction : FsmStateAction
	{
		//Start recieve input if this value is true
		[UIHint(UIHint.FsmBool)]
		public FsmBool EnableInput;
		
		public override void Reset()
		{
			EnableInput = false;
		}
		
		public override void OnEnter()
		{
			TutorialEventManager.Instance.SetEnableBoardGameInput(EnableInput.Value);
			
			Finish();
		}
		
		public override void OnUpdate()
		{
		}
	}
	
	
	[ActionCategory("JewelCubes")]
	[Tooltip("Add Enable Move Position during Tutorial")]
	public class TutorialAvaliableMoveAction : FsmStateAction
	{
		[RequiredField]
		public FsmEvent TrueEvent;

		[RequiredField]
		[UIHint(UIHint.FsmVector2)]
		public FsmVector2 TilePosition1 = new FsmVector2();
		[RequiredField]
		[UIHint(UIHint.FsmVector2)]
		public FsmVector2 TilePosition2 = new FsmVector2();
		
		public override void Reset()
		{
			TilePosition1 = new FsmVector2();
			TilePosition2 = new FsmVector2();
		}

		public override void OnEnter()
		{
			
			// Tile names are built by appending the x and y values after "Tile", so a position of
			// (3, 5) becomes "Tile35".
			TutorialEventManager.Instance.AddReqquireBoardInput("Tile" + TilePosition1.Value.x + TilePosition1.Value.y, "Tile" + TilePosition2.Value.x + TilePosition2.Value.y);
			

		}
		
		public override void OnUpdate()
		{
			// Checked every frame; the required input is cleared before TrueEvent fires, so the
			// next tutorial step starts with no leftover requirement.
			if (TutorialEventManager.Instance.IsRecieveCorrectBoardInput())
			{
				TutorialEventManager.Instance.ResetRequireInputForTutorial();
				Fsm.Event(TrueEvent);
			}
		}
	}
	
	[ActionCategory("JewelCubes")]
	[Tooltip("Add Enable Move Position during Tutorial")]
	public class TutorialAvaliableGameUIButtonAction : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.FsmString)]
		public FsmString ButtonName;
		
		[RequiredField]
		public FsmEvent TrueEvent;
		
		public override void Reset()
		{
			
		}
		
		public override void OnEnter()
		{
			TutorialEventManager.Instance.AddReqquireButtonInput(ButtonName.Value);
		}
		
		public override void OnUpdate()
		{
			// Polled every frame like the move action, but the button requirement is not cleared
			// here before TrueEvent fires.
			if (TutorialEventManager.Instance.IsRecieveCorrectButtonInput())
			{
				Fsm.Event(TrueEvent);
			}
		}
	}

	
	[Tooltip("Use when destroy popup, which is rare case and only use in tutorial style popup (uGUI only)")]
	[ActionCategory("Custom")]
	public class RemovePopupFromAllStacks : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmOwnerDefault gameObject;
		
		public override void Reset()
		{
			this.gameObject = null;
		}
		
		public override void OnEnter()
		{
			// The owner's transform is cast to RectTransform, so the target must be a uGUI object
			// or the cast throws InvalidCastException.
			PopupManager_uGUI.inst.RemovePopupFromAllStacks((RectTransform) base.Fsm.GetOwnerDefaultTarget(this.gameObject).transform);
			base.Finish();
		}
	}
	
}
