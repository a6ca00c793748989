// The host's content for the map and the popups opened from it: the values of scene objects and prefabs that a blank cannot give.
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
	public static class MapContent
	{
		public static void Register()
		{
			PrefabTable.Content[PopupType.BriefPopup] = BriefPopup;
			PrefabTable.Content["InventoryPopup"] = InventoryPopup;
			PrefabTable.Content["GizmoMeltingPopup"] = GizmoMeltingPopup;
			PrefabTable.Content[PopupType.DailyAchievementPopup] = DailyAchievementPopup;
			PrefabTable.Content[PopupType.UnlockChapterGatePopup] = GatePopup;
			PrefabTable.Content[PopupType.WorldTransitionPopup] = WorldTransitionPopup;
		}

		/// <summary>
		/// The level brief: the item slots under "Anim/Content/ItemSelectionGrp" (SetupItemSlots takes
		/// them as its Button2D children): slot 0 the stick, then one per equip slot that a level
		/// unlocks (LevelRewards' LevelsToUnlockEquipSlot has three), and last the slot bought with gold.
		/// The reward slots' checkmarks start off: the brief switches on those of the rewards claimed.
		/// </summary>
		static void BriefPopup(GameObject popup)
		{
			Transform group = popup.transform.Find("Anim/Content/ItemSelectionGrp");
			for (int i = 0; i < 5; i++)
			{
				GameObject slot = Host.Placeholder("ItemSlot" + i, group, typeof(TALLANOR.Button2D));
				slot.transform.localPosition = new Vector3(-160f + 80f * i, -200f, 0f);
			}
			for (int i = 1; i <= 3; i++)
			{
				popup.transform.Find("Anim/Content/TopGrp/RewardGrp/RewardSlot" + i + "/Anim/Sprite/checkmark").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The inventory's "TabController" machine (InventoryPopup.SetFSMTab sets its int "Tab" and sends
		/// ChangeTab): each tab's state calls the popup's On&lt;Tab&gt;TabSelected (0 sticks, 1 stuff, 2 shop).
		/// </summary>
		static void InventoryPopup(GameObject popup)
		{
			PlayMakerFSM tabs = popup.AddComponent<PlayMakerFSM>();
			tabs.FsmName = "TabController";
			tabs.AddVariable(new FsmInt("Tab"))
				.AddState("Idle")
				.AddState("Switch", new TabSwitch())
				.AddState("Stick", new SendMessage("OnStickTabSelected"))
				.AddState("Stuff", new SendMessage("OnStuffTabSelected"))
				.AddState("Shop", new SendMessage("OnShopTabSelected"))
				.AddGlobalTransition("ChangeTab", "Switch")
				.AddTransition("Switch", "Stick", "Stick")
				.AddTransition("Switch", "Stuff", "Stuff")
				.AddTransition("Switch", "Shop", "Shop")
				.SetStartState("Idle");

			// An inventory slot (the popup's "itemSlot"): under "Container", the background first and
			// the item's toggle second (EnableSlot keeps child 0 and hides the others), then the marks.
			Transform container = popup.transform.Find("itemSlot/Container");
			Host.Placeholder("bg", container, typeof(UnityEngine.UI.Image));
			Host.Placeholder("Toggle", container, typeof(UnityEngine.UI.Toggle));
			Host.Placeholder("CantEquipSymbol", container);
			Host.Placeholder("Price", container);
			Host.Placeholder("Required", container);

			// The "Expand the Backpack" row that the popup shows in its scroll area.
			PrefabTable.SetField(popup.GetComponent<global::InventoryPopup>(), "BuySlotContent",
				popup.transform.Find("RootContainer/ContentGrp/Body/ScrollGrp/ScrollArea/BuySlotContent"));

			// The close button: its listener from the code (InventoryManager.OnClose), then it hides the popup.
			Host.Placeholder("ButtonClose", popup.transform.Find("RootContainer"), typeof(UnityEngine.UI.Button), typeof(CallOnClick))
				.GetComponent<CallOnClick>().method = "Deactivate";

			// The action buttons, which the popup finds among the children of "RootContainer/ButtonGrp"
			// by their names.
			Transform buttons = popup.transform.Find("RootContainer/ButtonGrp");
			foreach (string action in new[] { "Equip", "Drop", "Smelt", "Give", "Buy", "SmeltButton", "ShareButton" })
			{
				Host.Placeholder(action, buttons, typeof(UnityEngine.UI.Button));
			}
		}

		/// <summary>
		/// The furnace: under "RootContainer/FurnaceGrp/Furnace/itemGrp" one image for each item that
		/// can be dropped at once (InventoryManager's MAXIMUM_DROP_CAPACITY, 10), which Activate collects.
		/// </summary>
		static void GizmoMeltingPopup(GameObject popup)
		{
			Transform items = popup.transform.Find("RootContainer/FurnaceGrp/Furnace/itemGrp");
			for (int i = 0; i < 10; i++)
			{
				Host.Placeholder("item" + i, items, typeof(UnityEngine.UI.Image));
			}
		}

		/// <summary>Sends the event named after the tab in the machine's "Tab".</summary>
		class TabSwitch : FsmStateAction
		{
			static readonly string[] Tabs = { "Stick", "Stuff", "Shop" };

			public override void OnEnter()
			{
				int tab = Fsm.Variables.GetFsmInt("Tab").Value;
				Finish();
				if (tab >= 0 && tab < Tabs.Length)
				{
					Fsm.Event(FsmEvent.GetFsmEvent(Tabs[tab]));
				}
			}
		}

		/// <summary>
		/// The daily quests and achievements panel, kept on the map once quests are unlocked: shown, it
		/// rests folded with its two tabs out and lets the map be used; a tab (a tap, or "ForceClick"
		/// sent to the tab's machine) opens it on that tab and blocks the map; its close button folds it.
		/// Its rows are made from SlotPrefab.
		/// </summary>
		static void DailyAchievementPopup(GameObject popup)
		{
			global::DailyAchievementPopup daily = popup.GetComponent<global::DailyAchievementPopup>();
			GameObject slot = Host.Prefab("DailyAchievementSlot", typeof(RectTransform), typeof(DailyAchievementSlot));
			PrefabTable.SetField(daily, "SlotPrefab", slot.transform);

			// Its own "PopupState" in place of the plain one.
			popup.GetComponent<PlayMakerFSM>().FsmName = "FoldedPopupState";
			PlayMakerFSM state = popup.AddComponent<PlayMakerFSM>();
			state.FsmName = "PopupState";
			state.AddState("Hidden")
				.AddState("Folded")
				.AddState("Opened", new RegisterBlockingInput(), new ShowDaily(true))
				.AddState("Folding", new SendMessage("UnregisterBlockingInput"), new ShowDaily(false))
				.AddState("Closing", new SendMessage("UnregisterBlockingInput"), new ActivateGameObject(false))
				.AddTransition("Hidden", "ActivatePopup", "Folded")
				.AddTransition("Closing", "ActivatePopup", "Folded")
				.AddTransition("Folded", "Open", "Opened")
				.AddTransition("Opened", "Fold", "Folding")
				.AddTransition("Folding", "FINISHED", "Folded")
				.AddGlobalTransition("DeactivatePopup", "Closing")
				.SetStartState("Hidden");

			Tab(popup.transform.Find("DailyTab"), "OnDailyTabSelected");
			Tab(popup.transform.Find("AchieveTab"), "OnAchievementTabSelected");
			GameObject close = popup.transform.Find("CloseButton").gameObject;
			close.AddComponent<FsmClick>();
			PlayMakerFSM fold = close.GetComponent<PlayMakerFSM>();
			fold.AddState("Idle")
				.AddState("Fold", new SendToPopup("Fold", null))
				.AddGlobalTransition("Click", "Fold")
				.AddTransition("Fold", "FINISHED", "Idle")
				.SetStartState("Idle");
		}

		// A tab of the daily panel: a click or "ForceClick" opens the panel and selects the tab.
		static void Tab(Transform tab, string selected)
		{
			tab.gameObject.AddComponent<FsmClick>();
			tab.GetComponent<PlayMakerFSM>()
				.AddState("Idle")
				.AddState("Click", new SendToPopup("Open", selected))
				.AddGlobalTransition("Click", "Click")
				.AddGlobalTransition("ForceClick", "Click")
				.AddTransition("Click", "FINISHED", "Idle")
				.SetStartState("Idle");
		}

		/// <summary>The chapter gate: its three ways to open the gate, wired as in the prefab.</summary>
		static void GatePopup(GameObject popup)
		{
			popup.transform.Find("StarsButton").gameObject.AddComponent<CallOnClick>().method = "OnCollectStarsButtonClick";
			popup.transform.Find("StuffButton").gameObject.AddComponent<CallOnClick>().method = "OnUnlockStuffButtonClick";
			popup.transform.Find("GoldButton").gameObject.AddComponent<CallOnClick>().method = "OnGoldButtonClick";
		}

		/// <summary>
		/// The world picker's card (its "WorldTransitionSlot"): a name and a picture for each card the
		/// picker deals, ten worlds and the bonus one; the worlds of the level data are named.
		/// </summary>
		static void WorldTransitionPopup(GameObject popup)
		{
			WorldTransitionSlot slot = popup.GetComponent<global::WorldTransitionPopup>().WorldTransitionSlot.GetComponent<WorldTransitionSlot>();
			slot.MapName = new string[11];
			slot.MapPicture = new Sprite[11];
			for (int world = 1; world <= LevelDataManager.GetLastWorldId(); world++)
			{
				slot.MapName[world - 1] = "World " + world;
			}
		}

		/// <summary>
		/// A listener set in a canvas popup's prefab: a tap on the (enabled, interactable) button calls the
		/// named method of the popup it is on.
		/// </summary>
		public class CallOnClick : MonoBehaviour, IPointerClickHandler
		{
			public string method;

			public void OnPointerClick(PointerEventData eventData)
			{
				UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
				if (button == null || button.enabled && button.interactable)
				{
					GetComponentInParent<BasePopup_uGUI>().SendMessage(method);
				}
			}
		}

		/// <summary>Hands a tap on a button to the machine on its object as "Click", as PlayMaker's uGUI proxy does.</summary>
		public class FsmClick : MonoBehaviour, IPointerClickHandler
		{
			public void OnPointerClick(PointerEventData eventData)
			{
				GetComponent<PlayMakerFSM>().SendEvent("Click");
			}
		}

		/// <summary>Sends an event to the "PopupState" machine of the daily panel above, then calls a method of the panel.</summary>
		class SendToPopup : FsmStateAction
		{
			readonly string eventName;
			readonly string method;

			public SendToPopup(string eventName, string method)
			{
				this.eventName = eventName;
				this.method = method;
			}

			public override void OnEnter()
			{
				global::DailyAchievementPopup daily = Owner.GetComponentInParent<global::DailyAchievementPopup>();
				foreach (PlayMakerFSM fsm in daily.GetComponents<PlayMakerFSM>())
				{
					if (fsm.FsmName == "PopupState")
					{
						fsm.SendEvent(eventName);
					}
				}
				if (method != null)
				{
					daily.SendMessage(method);
				}
				Finish();
			}
		}

		/// <summary>Tells the daily panel that it opened or folded (OnPopupShowHide).</summary>
		class ShowDaily : FsmStateAction
		{
			readonly bool show;

			public ShowDaily(bool show)
			{
				this.show = show;
			}

			public override void OnEnter()
			{
				Owner.GetComponent<global::DailyAchievementPopup>().OnPopupShowHide(show);
				Finish();
			}
		}
	}
}
