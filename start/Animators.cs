// The host's table of Animator controllers. Unity's editor makes them as assets, which are not here; a
// blank Animator keeps only the state last played. Each controller below is worked out from the code that
// drives it: the triggers and bools it sets, the states it waits for, in a plain chain of short clips.
//
// Use (the other content files):
// - An Animator of placeholder content gets its controller from the rules below when it is first
//   used (Animator.PlaceholderController, set by Register). A rule names the component that owns the
//   Animator (on its object or above it) or the name of the effect prefab it is under.
// - To give a prefab or scene object a controller yourself: `Animators.Give(go, Animators.Cube)` (adds the
//   Animator if missing). Instantiate copies it with the rest of the Animator.
// - To add a rule: `Animators.Add(a => Animators.OwnedBy<SomeType>(a), controller)`; the first rule that
//   matches wins.
// - A new controller: `new RuntimeAnimatorController("Name").AddState("A", 0.5f).AddState("B", 0.3f)
//   .AddTransition("A", "SomeTrigger", "B").AddTransition("B", "SomeBool", true, "A").AddClipEnd("B", "A")`;
//   the first state of a layer is where that layer starts; `RuntimeAnimatorController.AnyState` as "from"
//   means from any state; `AddChain(length, "A", "B", "C")` adds states that go on when their clip ends;
//   `AddEvent("B", "Method")` calls Method (an animation event) on the Animator's object as "B" is entered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
	public static class Animators
	{
		/// <summary>
		/// A map node's reward chest (LevelSelect): locked until "OpenChest", whose clip leads to
		/// "PopupSpawn" (the chest popup is spawned then) and rests open; "Opened" puts a passed chest open.
		/// </summary>
		public static readonly RuntimeAnimatorController BoosterChest = new RuntimeAnimatorController("BoosterChest")
			.AddState("Idle", 1f)
			.AddChain(0.5f, "OpenChest", "PopupSpawn", "Opened")
			.AddTransition("Idle", "OpenChest", "OpenChest")
			.AddTransition("Idle", "Opened", "Opened");

		/// <summary>
		/// A cube or wall of the board (AbstractGameObject, GenericWall, BoardManager): its triggers move
		/// between short states with a short blend (the code checks that a transition has begun one frame
		/// after the trigger); "eaten" leads to "eaten_done", "destroy" to "FinishState"; on layer 1 its
		/// colour, which "startghost" and "stopghost" switch.
		/// </summary>
		public static readonly RuntimeAnimatorController Cube = MakeCube();

		/// <summary>The loading overlay (JungleMiniLoader): "IsFinishLoading" takes it out to "Destroy".</summary>
		public static readonly RuntimeAnimatorController MiniLoader = new RuntimeAnimatorController("JungleMiniLoader")
			.AddState("Loading", 1f)
			.AddChain(0.5f, "Removing", "Destroy")
			.AddTransition("Loading", "IsFinishLoading", true, "Removing");

		/// <summary>A map's portal button (ButtonMapPortal): on layer 1, "FlyIn" lands it in "Idle", "FlyOut" takes it away.</summary>
		public static readonly RuntimeAnimatorController MapPortal = new RuntimeAnimatorController("ButtonMapPortal")
			.AddState("Idle", 1f, 1)
			.AddState("FlyIn", 1f, 1)
			.AddState("FlyOut", 1f, 1)
			.AddState("Away", 1f, 1)
			.AddTransition(RuntimeAnimatorController.AnyState, "FlyIn", "FlyIn")
			.AddTransition(RuntimeAnimatorController.AnyState, "FlyOut", "FlyOut")
			.AddClipEnd("FlyIn", "Idle")
			.AddClipEnd("FlyOut", "Away");

		/// <summary>The finger hint (FingerIndicator): "Hold<N>Sec" plays for N seconds to "Finish".</summary>
		public static readonly RuntimeAnimatorController Finger = new RuntimeAnimatorController("FingerIndicator")
			.AddState("Idle", 1f)
			.AddState("Hold1Sec", 1f)
			.AddState("Hold2Sec", 2f)
			.AddState("Hold3Sec", 3f)
			.AddState("Finish", 0.5f)
			.AddTransition("Idle", "Hold1Sec", "Hold1Sec")
			.AddTransition("Idle", "Hold2Sec", "Hold2Sec")
			.AddTransition("Idle", "Hold3Sec", "Hold3Sec")
			.AddClipEnd("Hold1Sec", "Finish")
			.AddClipEnd("Hold2Sec", "Finish")
			.AddClipEnd("Hold3Sec", "Finish");

		/// <summary>A booster effect (BoosterFXObject): "TriggerFX" plays through the middle "State2" to "Finish".</summary>
		public static readonly RuntimeAnimatorController BoosterFX = new RuntimeAnimatorController("BoosterFX")
			.AddState("State1", 1f)
			.AddChain(0.4f, "State2", "Finish")
			.AddTransition("State1", "TriggerFX", "State2");

		/// <summary>A blast effect (StreakFXObject, BombBlastFXObject, BossFxObject): "ShowBlast" plays once, back to "Default".</summary>
		public static readonly RuntimeAnimatorController Blast = new RuntimeAnimatorController("Blast")
			.AddState("Default", 1f)
			.AddState("Blast", 0.5f)
			.AddTransition("Default", "ShowBlast", "Blast")
			.AddClipEnd("Blast", "Default");

		/// <summary>The level-end banner (LevelCompletePopup): plays its stages and rests in "LevelComplete_Stage4".</summary>
		public static readonly RuntimeAnimatorController LevelComplete = new RuntimeAnimatorController("LevelComplete")
			.AddChain(0.5f, "LevelComplete_Stage1", "LevelComplete_Stage2", "LevelComplete_Stage3", "LevelComplete_Stage4");

		/// <summary>
		/// A folding popup's "Anim" (FoldingPopup): nothing in the code sets a parameter on it, so it folds
		/// open and rests in "Destroy", which IsFinishedDestroy reads once the popup is to go.
		/// </summary>
		public static readonly RuntimeAnimatorController Folding = new RuntimeAnimatorController("FoldingPopup")
			.AddChain(0.5f, "Open", "Destroy");

		/// <summary>The pause menu's "TransformNode" (OptionInGamePopup): opens to "Open"; "ToDestroy" closes it.</summary>
		public static readonly RuntimeAnimatorController OptionInGame = new RuntimeAnimatorController("OptionInGamePopup")
			.AddChain(0.3f, "Opening", "Open")
			.AddState("Destroy", 0.3f)
			.AddTransition(RuntimeAnimatorController.AnyState, "ToDestroy", true, "Destroy");

		/// <summary>The gold furnace (GizmoMeltingPopup): "StartMelt" leads to "Melt_loop" until "EndLoop".</summary>
		public static readonly RuntimeAnimatorController GizmoMelting = new RuntimeAnimatorController("GizmoMeltingPopup")
			.AddState("Idle", 1f)
			.AddChain(0.5f, "StartMelt", "Melt_loop")
			.AddState("EndMelt", 0.5f)
			.AddState("Summary", 1f)
			.AddTransition("Idle", "StartMelt", "StartMelt")
			.AddTransition("Melt_loop", "EndLoop", "EndMelt")
			.AddClipEnd("EndMelt", "Summary");

		/// <summary>A button that slides in and out (InventoryPopup's action buttons, DailyAchievementPopup's close button): on layer 1.</summary>
		public static readonly RuntimeAnimatorController ShowHide = new RuntimeAnimatorController("ShowHide")
			.AddState("Show", 1f, 1)
			.AddState("Hiding", 0.3f, 1)
			.AddState("Hide", 1f, 1)
			.AddState("Showing", 0.3f, 1)
			.AddTransition(RuntimeAnimatorController.AnyState, "Hide", "Hiding")
			.AddTransition(RuntimeAnimatorController.AnyState, "Show", "Showing")
			.AddClipEnd("Hiding", "Hide")
			.AddClipEnd("Showing", "Show");

		/// <summary>
		/// A chapter gate's popup (StarUnlockGatePopup): an unlock by stars, key or gold plays through to
		/// "Unlocked_out", "Unlocked" shows an open gate; it may close only at rest in either end.
		/// </summary>
		public static readonly RuntimeAnimatorController UnlockGate = new RuntimeAnimatorController("StarUnlockGatePopup")
			.AddState("Default State", 1f)
			.AddChain(1f, "Unlocking", "Unlocked_out")
			.AddTransition("Default State", "Star_Unlock", "Unlocking")
			.AddTransition("Default State", "Key_Unlock", "Unlocking")
			.AddTransition("Default State", "Gold_Unlock", "Unlocking")
			.AddTransition("Default State", "Unlocked", "Unlocked_out");

		/// <summary>
		/// A boss (BossBhv): idles in "idle1"; "ReadyAttack" then "Attack", "Damaged" and the play-outs
		/// return to it; "Win" rests in "victory"; the code cross-fades to "Defeated" and "idle_sort".
		/// A level's start cross-fades it to "Entering_Boss_sort", where it waits for "Entering", whose
		/// clip brings it on to "idle1".
		/// </summary>
		public static readonly RuntimeAnimatorController Boss = new RuntimeAnimatorController("Boss")
			.AddState("idle1", 2f)
			.AddState("Entering_Boss_sort", 1f)
			.AddState("Entering", 1f)
			.AddTransition("Entering_Boss_sort", "Entering", "Entering", 0.1f)
			.AddClipEnd("Entering", "idle1", 0.1f)
			.AddState("ReadyAttack", 1f)
			.AddState("Attack", 1f)
			.AddState("Damaged", 0.5f)
			.AddState("victory", 1f)
			.AddState("Defeated", 1f)
			.AddState("idle_sort", 0.3f)
			.AddTransition("idle1", "ReadyAttack", "ReadyAttack", 0.1f)
			.AddTransition("ReadyAttack", "Attack", "Attack", 0.1f)
			.AddTransition("idle1", "Attack", "Attack", 0.1f)
			.AddTransition("idle1", "Damaged", "Damaged", 0.1f)
			.AddTransition(RuntimeAnimatorController.AnyState, "Win", "victory", 0.1f)
			.AddClipEnd("Attack", "idle1", 0.1f)
			.AddClipEnd("Damaged", "idle1", 0.1f)
			.AddClipEnd("idle_sort", "idle1");

		/// <summary>
		/// The flyer of an item bought from an offer (AnimationHelper_ItemFlyer): "SnackGizmo" lands the
		/// moves and then the item, "GizmoOnly" the item, "BatteryOnly" the battery; each landing's event
		/// hands it over, and the flyer then destroys itself.
		/// </summary>
		public static readonly RuntimeAnimatorController ItemFlyer = new RuntimeAnimatorController("ItemFlyer")
			.AddState("Idle", 1f)
			.AddChain(0.5f, "SnackGizmo", "MovesLanded", "ItemLanded", "Done")
			.AddChain(0.5f, "GizmoOnly", "ItemLanded")
			.AddChain(0.5f, "BatteryOnly", "BatteryLanded", "Done")
			.AddTransition("Idle", "SnackGizmo", "SnackGizmo")
			.AddTransition("Idle", "GizmoOnly", "GizmoOnly")
			.AddTransition("Idle", "BatteryOnly", "BatteryOnly")
			.AddEvent("MovesLanded", "AddMoveCallBack")
			.AddEvent("ItemLanded", "AddGizmoCallback")
			.AddEvent("BatteryLanded", "AddBatteryCallback")
			.AddEvent("Done", "DestroySelf");

		static readonly List<KeyValuePair<Func<Animator, bool>, RuntimeAnimatorController>> rules = new List<KeyValuePair<Func<Animator, bool>, RuntimeAnimatorController>>();

		public static void Register()
		{
			Animator.PlaceholderController = Find;
			if (rules.Count > 0)
			{
				return;
			}
			Add(a => OwnedBy<global::BoosterChest>(a), BoosterChest);
			Add(a => OwnedBy<CubeManager>(a, 8), Cube);
			Add(a => OwnedBy<JungleMiniLoader>(a), MiniLoader);
			Add(a => OwnedBy<TALLANOR.ButtonMapPortal>(a), MapPortal);
			Add(a => Under(a, "FingerIndicator"), Finger);
			Add(a => Under(a, "BoosterFX_"), BoosterFX);
			Add(a => Under(a, "StreakFX_") || Under(a, "ChargeStreakFX_") || Under(a, "BombBlastFX_") || Under(a, "FireballExplodeFX_"), Blast);
			Add(a => OwnedBy<LevelCompletePopup>(a), LevelComplete);
			Add(a => OwnedBy<FoldingPopup>(a), Folding);
			Add(a => OwnedBy<OptionInGamePopup>(a) && a.name == "TransformNode", OptionInGame);
			Add(a => a.GetComponents<GizmoMeltingPopup>().Length > 0, GizmoMelting);
			Add(a => a.transform.parent != null && a.transform.parent.name == "ButtonGrp" && OwnedBy<InventoryPopup>(a, 3), ShowHide);
			Add(a => a.name == "CloseButton" && OwnedBy<DailyAchievementPopup>(a, 3), ShowHide);
			Add(a => OwnedBy<StarUnlockGatePopup>(a), UnlockGate);
			Add(a => OwnedBy<BossBhv>(a), Boss);
			Add(a => OwnedBy<AnimationHelper_ItemFlyer>(a), ItemFlyer);
		}

		public static void Add(Func<Animator, bool> match, RuntimeAnimatorController controller)
		{
			rules.Add(new KeyValuePair<Func<Animator, bool>, RuntimeAnimatorController>(match, controller));
		}

		/// <summary>Gives the object an Animator (if it has none) with that controller.</summary>
		public static Animator Give(GameObject go, RuntimeAnimatorController controller)
		{
			Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
			animator.runtimeAnimatorController = controller;
			return animator;
		}

		/// <summary>The Animator's object, or one of the given number of objects above it, carries a T.</summary>
		public static bool OwnedBy<T>(Animator animator, int levels = 1)
		{
			Transform t = animator.transform;
			for (int i = 0; i <= levels && t != null; i++, t = t.parent)
			{
				if (t.gameObject.GetComponents<T>().Length > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The Animator's object or one of the two above it is (a clone of) a prefab whose name starts so.</summary>
		public static bool Under(Animator animator, string prefix)
		{
			Transform t = animator.transform;
			for (int i = 0; i < 3 && t != null; i++, t = t.parent)
			{
				if (t.name.StartsWith(prefix, StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		static RuntimeAnimatorController Find(Animator animator)
		{
			foreach (KeyValuePair<Func<Animator, bool>, RuntimeAnimatorController> rule in rules)
			{
				if (rule.Key(animator))
				{
					return rule.Value;
				}
			}
			return null;
		}

		static RuntimeAnimatorController MakeCube()
		{
			const float blend = 0.1f;
			string any = RuntimeAnimatorController.AnyState;
			RuntimeAnimatorController c = new RuntimeAnimatorController("Cube")
				.AddState("idle", 2f)
				.AddState("select", 1f)
				.AddState("pickup", 0.2f)
				.AddState("hold", 1f)
				.AddState("move", 1f)
				.AddState("drop", 0.2f)
				.AddState("reset", 0.2f)
				.AddState("wiggle", 0.5f)
				.AddState("turnAround", 0.5f)
				.AddState("invalid", 0.3f)
				.AddState("shake", 0.3f)
				.AddState("portalEntry", 0.3f)
				.AddState("portalExit", 0.3f)
				.AddState("eaten", 0.5f)
				.AddState("eaten_done", 1f)
				.AddState("destroy", 0.5f)
				.AddState("FinishState", 1f)
				.AddState("combine", 0.5f)
				.AddState("color", 1f, 1)
				.AddState("combinecolor", 0.5f, 1)
				.AddState("ghostcolor", 0.5f, 1)
				.AddTransition("color", "startghost", "ghostcolor")
				.AddTransition("ghostcolor", "stopghost", "color")
				.AddClipEnd("combinecolor", "color")
				.AddTransition("idle", "idle-select", "select", blend)
				.AddTransition("wiggle", "idle-select", "select", blend)
				.AddTransition("turnAround", "idle-select", "select", blend)
				.AddTransition("select", "select-pickup", "pickup", blend)
				.AddClipEnd("pickup", "hold")
				.AddTransition(any, "hold", "hold", blend)
				.AddTransition(any, "move", "move", blend)
				.AddTransition(any, "drop", "drop", blend)
				.AddClipEnd("drop", "reset")
				.AddTransition(any, "select-idle", "reset", blend)
				.AddClipEnd("reset", "idle")
				.AddTransition("idle", "idle-wiggle", "wiggle", blend)
				.AddTransition("idle", "idle-turnAround", "turnAround", blend)
				.AddClipEnd("wiggle", "idle")
				.AddClipEnd("turnAround", "idle")
				.AddTransition("idle", "idle-invalid", "invalid", blend)
				.AddClipEnd("invalid", "idle")
				.AddTransition("idle", "ShakeTrigger", "shake", blend)
				.AddClipEnd("shake", "idle")
				.AddTransition(any, "idle-portalEntry", "portalEntry", blend)
				.AddTransition(any, "idle-portalExit", "portalExit", blend)
				.AddClipEnd("portalEntry", "idle")
				.AddClipEnd("portalExit", "idle")
				.AddTransition(any, "eaten", "eaten", blend)
				.AddClipEnd("eaten", "eaten_done")
				.AddTransition(any, "destroy", "destroy", blend)
				.AddClipEnd("destroy", "FinishState")
				.AddClipEnd("combine", "idle");
			foreach (string move in new[] { "moveLeft", "moveRight", "moveUp", "moveDown", "enteringBoss", "winningBoss" })
			{
				c.AddState(move, 0.3f)
					.AddTransition("idle", "idle-" + move, move, blend)
					.AddClipEnd(move, "idle");
			}
			return c;
		}
	}
}
