// The host's prefab table: each popup prefab name, as PopupType and the callers name it, to the popup
// class it carries, for the classes in the build; the managers' prefab arrays are filled from it.
using System;
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Start
{
	public static class PrefabTable
	{
		/// <summary>Prefabs of the scene popups (PopupInSceneManager.popupPrefabs), by the names callers spawn.</summary>
		public static readonly Dictionary<string, Type> ScenePopups = new Dictionary<string, Type>
		{
			{ PopupType.BriefPopup, typeof(BriefPopup) },
			{ PopupType.WinPopup, typeof(SummaryWinPopup) },
			{ PopupType.FailPopup, typeof(SummaryFailPopup) },
			{ PopupType.DebugPopup, typeof(DebugPopup) },
			{ PopupType.GoldShopPopup, typeof(BuyGoldPopup) },
			{ PopupType.OptionPopup, typeof(OptionPopup) },
			{ PopupType.IntroFlyerPopup, typeof(IntroFlyerPopup) },
			{ PopupType.ErrorPopup, typeof(ErrorPopup) },
			{ "ErrorPopup", typeof(ErrorPopup) },
			{ PopupType.ComingSoonPopup, typeof(ComingSoonPopup) },
			{ PopupType.DebriefPopup, typeof(LevelCompletePopup) },
			{ PopupType.HowToPlayPopup, typeof(HowToPlayPopup) },
			{ PopupType.BonusPopup, typeof(BonusMessagePopup) },
			{ PopupType.LogoutPopup, typeof(LogoutPopup) },
			{ PopupType.GiveupConfirmPopup, typeof(GiveupConfirmPopup) },
			{ PopupType.HeartRefillPopup, typeof(HeartRefillPopup) },
			{ PopupType.FirstFacebookPromptPopup, typeof(FirstFacebookPromptPopup) },
			{ PopupType.MessageCenterPopup, typeof(MessageCenterPopup) },
			{ PopupType.WorldTransitionPopup, typeof(WorldTransitionPopup) },
			{ PopupType.BoosterInformationPopUp, typeof(BoosterInformationPopup) },
			{ PopupType.RateUsPopup, typeof(RateUsPopup) },
			{ PopupType.ShopPupop, typeof(ShopPopup) },
			{ PopupType.ShopConfirmPopup, typeof(ShopSuccessPopup) },
			{ PopupType.FreeGoldPrizePopup, typeof(FreeGoldPrizePopup) },
			{ PopupType.NoCombinationFlyerPopup, typeof(NoCombinationFlyerPopup) },
			{ PopupType.StarterBundlePopup, typeof(StarterPackagePopup) },
			{ PopupType.AdventHaloweenRewardPopup, typeof(AdventHaloweenRewardPopup) },
			{ PopupType.AdventIntroInAdventurePopup, typeof(AdventIntroPopup) },
		};

		/// <summary>
		/// Scene popups that a scene has its own prefab for, under the same name, by scene: in the game
		/// screen "OptionPopup" is the pause menu (OptionInGamePopup); elsewhere it is OptionPopup.
		/// </summary>
		public static readonly Dictionary<string, Dictionary<string, Type>> SceneOwnPopups = new Dictionary<string, Dictionary<string, Type>>
		{
			{ "GameScreen", new Dictionary<string, Type> { { PopupType.OptionPopup, typeof(OptionInGamePopup) } } },
		};

		/// <summary>Prefabs of the canvas popups (PopupManager_uGUI.popupPrefabs), by the names callers spawn.</summary>
		public static readonly Dictionary<string, Type> CanvasPopups = new Dictionary<string, Type>
		{
			{ PopupType.BoosterChestPopup, typeof(BoosterChestPopup) },
			{ "ConsumeConfirmationPopup", typeof(ConsumeConfirmationPopup) },
			{ "DropRequirePopup", typeof(DropRequirePopup) },
			{ "FailConfirmationPopup", typeof(FailConfirmationPopup) },
			{ "GizmoMeltingPopup", typeof(GizmoMeltingPopup) },
			{ "InventoryDropPopup", typeof(InventoryDropPopup) },
			{ "InventoryFullPopup", typeof(InventoryFullPopup) },
			{ "InventoryPopup", typeof(InventoryPopup) },
			{ "InventoryPurchasePopup", typeof(InventoryPurchasePopup) },
			{ "StickOutOfRangePopup", typeof(StickOutRangePopup) },
			{ "StuffDescriptionPopup", typeof(StuffDescriptionPopup) },
			{ PopupType.UnlockChapterGatePopup, typeof(StarUnlockGatePopup) },
			{ "UseSnackPopup", typeof(UseSnackPopup) },
			{ PopupType.DailyAchievementPopup, typeof(DailyAchievementPopup) },
		};

		/// <summary>
		/// The few values of a prefab that a blank cannot give (arrays that code indexes and the like), by
		/// prefab name; MapContent and PlayContent fill it.
		/// </summary>
		public static readonly Dictionary<string, Action<GameObject>> Content = new Dictionary<string, Action<GameObject>>();

		/// <summary>
		/// Sets a serialised field (public or [SerializeField]) of a scene component, as loading the
		/// scene would.
		/// </summary>
		public static void SetField(Component component, string name, object value)
		{
			FieldInfo field = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(component, value);
		}

		/// <summary>
		/// The graph of a canvas popup's "PopupState" machine (BasePopup_uGUI sends it ActivatePopup and
		/// DeactivatePopup): shown, it blocks the input below it; hidden, it stops blocking and is
		/// switched off, and stays in the manager's stack to be shown again.
		/// </summary>
		public static void AddPopupState(GameObject popup)
		{
			PlayMakerFSM fsm = popup.GetComponent<PlayMakerFSM>();
			fsm.FsmName = "PopupState";
			fsm.AddState("Hidden")
				.AddState("Shown", new RegisterBlockingInput())
				.AddState("Closing", new SendMessage("UnregisterBlockingInput"), new ActivateGameObject(false))
				.AddTransition("Hidden", "ActivatePopup", "Shown")
				.AddTransition("Shown", "DeactivatePopup", "Closing")
				.AddTransition("Closing", "ActivatePopup", "Shown")
				.SetStartState("Hidden");
		}

		/// <summary>
		/// One prefab placeholder per entry, carrying its class; canvas popups get a RectTransform.
		/// </summary>
		public static T[] Prefabs<T>(Dictionary<string, Type> table) where T : Transform
		{
			List<T> prefabs = new List<T>();
			foreach (KeyValuePair<string, Type> entry in table)
			{
				GameObject prefab = typeof(T) == typeof(RectTransform)
					? Host.Prefab(entry.Key, typeof(RectTransform), entry.Value)
					: Host.Prefab(entry.Key, entry.Value);
				if (typeof(T) == typeof(RectTransform))
				{
					AddPopupState(prefab);
				}
				Action<GameObject> fill;
				if (Content.TryGetValue(entry.Key, out fill))
				{
					fill(prefab);
				}
				prefabs.Add((T)prefab.transform);
			}
			return prefabs.ToArray();
		}
	}
}
