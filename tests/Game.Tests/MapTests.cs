/*
 * Each fact boots a game inside a using block, so it is disposed when the test ends, and then
 * drives the map as a player would. It clicks scene paths through Command, taps objects through
 * Tap and lets simulated time pass with Host.Run, which steps 1/30-second frames. Some state, such
 * as unlocked levels, stars or gold, is set up directly through the game's managers, followed by
 * game.Restart so the map reloads with it. The private helpers chain the same clicks and waits for
 * repeated flows: shop purchases, the brief's gold slot, the chapter gate and portals. The asserts
 * then read popups through Shown and the managers' state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestBoard;

/// <summary>
/// The level map and the popups opened from it, driven as a player would: taps on named objects,
/// drags and keys through the start program's commands.
/// </summary>
public class MapTests
{
	/// <summary>A tap that only this object answers, as the start program's click does for a canvas object.</summary>
	static void Tap(GameObject target)
	{
		// The press carries the target as the only object allowed to answer it, so the screen
		// position plays no part and the origin will do. The release is queued as a separate
		// entry.
		Host.Press(Vector2.zero, target);
		Host.Release(Vector2.zero);
		// Host applies one queued input entry per frame, so this loop steps twice for the press
		// and release. It waits for the queue to empty rather than stepping a fixed count, which
		// also drains any input queued earlier.
		while (Host.InputPending)
		{
			Host.Step();
		}
		// One more frame runs after the release is applied, so callers that assert straight after
		// Tap see the state a frame after the click.
		Host.Step();
	}

	/// <summary>
	/// Opens the shop tab from the map's buy button, picks the third item (a 10-gold one) and confirms;
	/// answers the name the item panel showed.
	/// </summary>
	static string BuyThirdShopItem()
	{
		Command("click LevelSelect1/MapGUI/BtnBuy");
		// Run(0.5f) is 15 frames: 0.5 / (1/30) = 15, and subtracting 0.001 before the ceiling
		// keeps float error from turning it into 16.
		Host.Run(0.5f);
		InventoryPopup inventory = Shown<InventoryPopup>();
		Assert.NotNull(inventory);

		// GetChild(2) takes the third slot in the spawner's child order. The item it holds depends
		// on how the tab fills its slots.
		Transform slot = inventory.transform.Find("InventorySpawner").GetChild(2);
		Tap(slot.Find("Container/Toggle").gameObject);
		// The title is read after the toggle tap and before Buy, so it names the selected item.
		// The caller then counts that item by name with Owned.
		string name = inventory.transform.Find("RootContainer/ContentGrp/Header/DescriptionGrp/Container/Title").GetComponent<UnityEngine.UI.Text>().text;
		Tap(inventory.transform.Find("RootContainer/ButtonGrp/Buy").gameObject);
		Host.Run(0.5f);

		// Buy only opens a confirmation; nothing is charged until its BuyButton is tapped below.
		InventoryPurchasePopup confirm = Shown<InventoryPurchasePopup>();
		Assert.NotNull(confirm);
		Tap(confirm.transform.Find("RootContainer/Main/ButtonContainer/BuyButton/Button").gameObject);
		Host.Run(0.5f);
		// The name is returned whether or not the purchase went through; callers tell the outcome
		// from the gold left and Owned.
		return name;
	}

	static int Owned(string name)
	{
		// Every consumable whose Name matches is counted, duplicates included, so the answer is 0
		// when none is held.
		return InventoryManager.Instance.PlayerInventory.ConsumableItems().Count(item => item.Name == name);
	}

	[Fact]
	public void ABriefsGizmoSlotOpensTheGizmosTabWhereATapUnequipsTheGizmo()
	{
		using (TestGame game = TestGame.Boot())
		{
			// A gizmo given to the player goes into the free equip slot.
			InventoryManager.Instance.GiveDailyAchievementRewards("Snack", "Quest");
			// Single throws unless exactly one consumable is held, so this also checks that the
			// player started with none.
			Inventory.Item snack = InventoryManager.Instance.PlayerInventory.ConsumableItems().Single();
			Assert.True(snack.IsEquipped);
			Command("click Map/Chapter1/Level1");
			Host.Run(2.5f);
			// The image is visible while the brief shows the equipped gizmo in its first slot. The
			// reference is kept so the same object can be checked after the inventory closes.
			Transform slotImage = Shown<BriefPopup>().transform.Find("Anim/Content/ItemSelectionGrp/ItemSlot1/Anim/Sprite/Image");
			Assert.True(slotImage.gameObject.activeSelf);

			Command("click LevelSelect1/BriefPopup(Clone)/Anim/Content/ItemSelectionGrp/ItemSlot1");
			Host.Run(0.5f);
			InventoryPopup inventory = Shown<InventoryPopup>();
			Assert.NotNull(inventory);
			// Opening the tab from the slot leaves the equipment as it was; only the toggle tap
			// below changes it.
			Assert.True(snack.IsEquipped);
			// Child 0 is the only gizmo held, the snack.
			Tap(inventory.transform.Find("InventorySpawner").GetChild(0).Find("Container/Toggle").gameObject);
			Assert.False(snack.IsEquipped);

			Command("click Main/PopupManager_uGUI/canvas/InventoryPopup(Clone)/RootContainer/ButtonClose");
			Host.Run(0.5f);
			Assert.Null(Shown<InventoryPopup>());
			// After the inventory closes, the brief's slot no longer shows an equipped gizmo.
			Assert.False(slotImage.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheBriefChecksOnlyTheRewardsClaimed()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 1's rewards: a Snack for one star, none for two, a Smoke Bomb for three.
			InventoryManager.Instance.GiveLevelRewards(1, 1);
			Command("click Map/Chapter1/Level1");
			Host.Run(2.5f);
			Transform rewards = Shown<BriefPopup>().transform.Find("Anim/Content/TopGrp/RewardGrp");
			// Select yields the checkmark's active flag for slots 1, 2 and 3 in order, and
			// Assert.Equal compares the two sequences element by element. With rewards given for
			// one star only, only the first slot is checked.
			Assert.Equal(new[] { true, false, false }, new[] { 1, 2, 3 }.Select(i => rewards.Find("RewardSlot" + i + "/Anim/Sprite/checkmark").gameObject.activeSelf));
		}
	}

	[Fact]
	public void TheBriefOfAScoreLevelShowsTheScoreToReach()
	{
		using (TestGame game = TestGame.Boot())
		{
			Command("click Map/Chapter1/Level1");
			Host.Run(2.5f);
			// The objective is shown with a thousands separator.
			Assert.Equal("1,000", Shown<BriefPopup>().objectiveText.GetComponent<TextCtrl>().Text);
		}
	}

	/// <summary>In a release build the C key on the map is no debug wipe: the player's settings stay.</summary>
	[Fact]
	public void TheCKeyOnTheMapKeepsThePlayersSettings()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Music is switched off before the key, so a wipe back to defaults would show as the
			// switch turning on again.
			GameSetting.SetSwitch(GameSettingSwtichType.Music, false);
			Host.Key(KeyCode.C);
			Host.Run(0.5f);
			Assert.False(GameSetting.GetSwtich(GameSettingSwtichType.Music));
		}
	}

	/// <summary>
	/// With the map reached past the seventh level (the level-unlocked equip slots open), opens the
	/// first level's brief and buys its last item slot, the one sold for gold.
	/// </summary>
	static void BuyTheBriefsGoldSlot(TestGame game, int gold)
	{
		// Progress is written first and the game restarted so the map reloads with it. The gold is
		// given after the restart.
		UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(8);
		game.Restart();
		PPLSDK.GoldStore.GiveGold(gold);
		Host.Run(2f);
		// The daily panel may open by itself and block the map; it is folded only when it did.
		if (PopupManager_uGUI.inst.IsBlockingPopupActive())
		{
			Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
		}
		// Equip slot index 3 is the one behind ItemSlot4, tapped below. It must start locked for
		// the purchase to mean anything.
		Assert.False(InventoryManager.Instance.IsEquipSlotUnlocked(3));

		Command("click Map/Chapter1/Level1");
		Host.Run(2.5f);
		Command("click LevelSelect1/BriefPopup(Clone)/Anim/Content/ItemSelectionGrp/ItemSlot4");
		Host.Run(0.5f);
		InventoryPurchasePopup confirm = Shown<InventoryPurchasePopup>();
		Assert.NotNull(confirm);
		Tap(confirm.transform.Find("RootContainer/Main/ButtonContainer/BuyButton/Button").gameObject);
		Host.Run(0.5f);
	}

	[Fact]
	public void TheBriefsLastItemSlotIsSoldForGold()
	{
		using (TestGame game = TestGame.Boot())
		{
			// 50 gold given and 10 left: the slot took 40.
			BuyTheBriefsGoldSlot(game, 50);
			Assert.True(InventoryManager.Instance.IsEquipSlotUnlocked(3));
			Assert.Equal(10, PPLSDK.GoldStore.GetGoldLeft());
		}
	}

	[Fact]
	public void TheBriefsLastItemSlotStaysLockedWithoutGold()
	{
		using (TestGame game = TestGame.Boot())
		{
			// With 10 gold the purchase fails, the 10 stay and the gold shop is offered instead.
			BuyTheBriefsGoldSlot(game, 10);
			Assert.False(InventoryManager.Instance.IsEquipSlotUnlocked(3));
			Assert.Equal(10, PPLSDK.GoldStore.GetGoldLeft());
			Assert.NotNull(Shown<BuyGoldPopup>());
		}
	}

	[Fact]
	public void TheShopTabSellsAnItemForGold()
	{
		using (TestGame game = TestGame.Boot())
		{
			PPLSDK.GoldStore.GiveGold(50);
			string item = BuyThirdShopItem();
			// 50 − 10 for the third item leaves 40, and exactly one copy of it is now held.
			Assert.Equal(40, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(1, Owned(item));
		}
	}

	[Fact]
	public void TheShopTabRefusesAnItemWithoutGoldAndOffersTheGoldShop()
	{
		using (TestGame game = TestGame.Boot())
		{
			string item = BuyThirdShopItem();
			// No gold was given, so nothing is taken, nothing is added and the gold shop opens.
			Assert.Equal(0, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(0, Owned(item));
			Assert.NotNull(Shown<BuyGoldPopup>());
		}
	}

	/// <summary>
	/// Path prefixes of the popup clones under the canvas; the clicks below append paths relative
	/// to each popup.
	/// </summary>
	const string Inventory = "Main/PopupManager_uGUI/canvas/InventoryPopup(Clone)/";
	const string Furnace = "Main/PopupManager_uGUI/canvas/GizmoMeltingPopup(Clone)/";

	[Fact]
	public void TwoGizmosMeltedInTheFurnaceGiveTheirGold()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Both snacks are added straight to the inventory rather than bought.
			InventoryManager.Instance.AddItemToInventory(InventoryManager.Instance.CreateItemFromType("Snack"));
			InventoryManager.Instance.AddItemToInventory(InventoryManager.Instance.CreateItemFromType("Snack"));
			Command("click LevelSelect1/MapGUI/BtnShop");
			Command("wait 0.5");
			// There is no language file: the label is LocalizationResources' English.
			Assert.Equal("SMELT", GameObject.Find(Inventory + "RootContainer/ButtonGrp/SmeltButton/Container/Text").GetComponent<UnityEngine.UI.Text>().text);
			// SmeltButton switches the tab into selection mode; the two toggles pick both snacks,
			// and Smelt opens the furnace with them.
			Command("click " + Inventory + "RootContainer/ButtonGrp/SmeltButton");
			Command("wait 0.5");
			Command("click " + Inventory + "InventorySpawner/itemSlot(Clone)[1]/Container/Toggle");
			Command("click " + Inventory + "InventorySpawner/itemSlot(Clone)[2]/Container/Toggle");
			Command("click " + Inventory + "RootContainer/ButtonGrp/Smelt");
			Command("wait 0.5");
			Command("click " + Furnace + "RootContainer/meltButton");
			// The melt gets 7 seconds (210 frames) to finish before its gold stack is read: 2, one
			// per snack.
			Command("wait 7");
			Assert.Equal(2, Shown<GizmoMeltingPopup>().GetCurrentGoldStackSize());
			Command("click " + Furnace + "okButton");
			Command("wait 0.5");

			// A snack sells for 10 gold and melts for a tenth of that.
			for (int run = 0; run < 2; run++)
			{
				// The first pass checks the live session and then restarts; the second checks the
				// reloaded game. Together they show that the melt's loss of the snacks and gain of
				// gold were kept across a restart.
				Assert.Equal(0, Owned("Snack"));
				Assert.Equal(2, PPLSDK.GoldStore.GetGoldLeft());
				game.Restart();
			}
		}
	}

	/// <summary>Opens the gizmos tab from the map, taps "Expand the Backpack" and confirms the purchase.</summary>
	static void ExpandTheBackpack()
	{
		Command("click LevelSelect1/MapGUI/BtnShop");
		Command("wait 0.5");
		Command("click " + Inventory + "RootContainer/ContentGrp/Body/ScrollGrp/ScrollArea/BuySlotContent/Button");
		Command("wait 0.5");
		Command("click Main/PopupManager_uGUI/canvas/InventoryPurchasePopup(Clone)/RootContainer/Main/ButtonContainer/BuyButton/Button");
		Command("wait 0.5");
	}

	[Fact]
	public void TheBackpackIsExpandedOnlyForItsPrice()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The slot count is read before any attempt so both outcomes can be compared with it.
			int slots = InventoryManager.Instance.PlayerInventory.SlotCount;
			ExpandTheBackpack();
			// Without gold the gold shop opens and the backpack keeps its size.
			Assert.NotNull(Shown<BuyGoldPopup>());
			Assert.Equal(slots, InventoryManager.Instance.PlayerInventory.SlotCount);

			// The second attempt runs in a restarted game, with 50 gold given after the restart.
			game.Restart();
			PPLSDK.GoldStore.GiveGold(50);
			ExpandTheBackpack();
			// One expansion adds 4 slots.
			Assert.Equal(slots + 4, InventoryManager.Instance.PlayerInventory.SlotCount);
			// The price is read back from the manager rather than written as a number, so the
			// check follows whatever the expansion costs.
			Assert.Equal(50 - InventoryManager.Instance.GetExtraInventorySlotPrice(), PPLSDK.GoldStore.GetGoldLeft());
		}
	}

	[Fact]
	public void FindOnAStickNotOwnedFliesToTheLevelThatGivesIt()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The sticks tab lists the owned green stick, then the others; the second gives level 3.
			Command("click LevelSelect1/MapGUI/BtnStaff");
			Command("wait 0.5");
			// The second slot in the sticks tab is checked by its title before Find is used, so a
			// change in slot order fails here rather than later.
			Command("click " + Inventory + "InventorySpawner/itemSlot(Clone)[2]/Container/Toggle");
			Assert.Equal("Red Stick", GameObject.Find(Inventory + "RootContainer/ContentGrp/Header/DescriptionGrp/Container/Title").GetComponent<UnityEngine.UI.Text>().text);
			Command("click " + Inventory + "RootContainer/ContentGrp/ButtonFind");
			Command("wait 2");

			// Find closes the inventory and opens the brief of the level that gives the stick:
			// level 3.
			Assert.Null(Shown<InventoryPopup>());
			Assert.NotNull(Shown<BriefPopup>());
			Assert.Equal(3, LevelDataManager.GetSelectedLevelData().id);
		}
	}

	[Fact]
	public void TheDailyPanelOpensOnItsTabPaysAReachedAchievementAndFolds()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Quests open after the fifth node; one lost level reaches the first achievement's goal.
			UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(9);
			// One failed-level event is recorded and the collective data saved. A frame then
			// passes before the restart reloads the game.
			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalTimeFailed, "1", 1, false);
			CollectiveManager.SaveCollectiveData();
			Host.Step();
			game.Restart();
			// Run(2f) is 60 frames, long enough for the map and the daily panel to come up after
			// the restart.
			Host.Run(2f);
			DailyAchievementPopup daily = Shown<DailyAchievementPopup>();
			Assert.NotNull(daily);
			// The panel may open by itself as a blocking popup; it is folded so the tab tap below
			// starts from the folded state.
			if (PopupManager_uGUI.inst.IsBlockingPopupActive())
			{
				// Opened by itself on the first visit of the day.
				Tap(daily.transform.Find("CloseButton").gameObject);
			}
			Assert.False(PopupManager_uGUI.inst.IsBlockingPopupActive());

			Tap(daily.transform.Find("AchieveTab").gameObject);
			// Tapping the tab unfolds the panel as a blocking popup.
			Assert.True(PopupManager_uGUI.inst.IsBlockingPopupActive());
			// First throws when no slot has that id, so a missing achievement fails here.
			DailyAchievementSlot reached = daily.GetComponentsInChildren<DailyAchievementSlot>().First(slot => slot.GetId() == "ACID0002");
			Assert.True(reached.IsReadyToClaimReward());

			// The claim adds exactly one Snack, and the slot can no longer be claimed afterwards.
			int snacks = InventoryManager.Instance.PlayerInventory.ConsumableItems().Count(item => item.Id == "Snack");
			Tap(reached.transform.Find("Container/ButtonGrp").gameObject);
			Assert.Equal(snacks + 1, InventoryManager.Instance.PlayerInventory.ConsumableItems().Count(item => item.Id == "Snack"));
			Assert.False(reached.IsReadyToClaimReward());

			Tap(daily.transform.Find("CloseButton").gameObject);
			// Closing folds the panel back to its tab, so nothing blocks the map any more.
			Assert.False(PopupManager_uGUI.inst.IsBlockingPopupActive());
		}
	}

	[Fact]
	public void TheDailyPanelStaysOnTheMapAndIsThereAgainOnTheWayBack()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 8 reached and the game restarted, so the daily panel is part of the map.
			UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(8);
			game.Restart();
			Host.Run(2f);
			DailyAchievementPopup daily = Shown<DailyAchievementPopup>();
			if (PopupManager_uGUI.inst.IsBlockingPopupActive())
			{
				Tap(daily.transform.Find("CloseButton").gameObject);
			}
			Command("click Map/Chapter1/Level2");
			Command("wait 3");
			Command("click LevelSelect1/BriefPopup(Clone)/buttonPlay");
			Command("wait 8");
			// Once the game screen has loaded, the map's daily panel is hidden.
			Assert.False(daily.gameObject.activeSelf);

			// A scene popup that closes there brings back none of the map's.
			Command("click GameScreen/GoldButton");
			Command("wait 1");
			Command("click GameScreen/BuyGoldPopup(Clone)/buttonClose");
			Command("wait 1");
			// Opening and closing the gold popup in the game screen leaves the daily panel hidden.
			Assert.False(daily.gameObject.activeSelf);

			// After key L the fail confirmation and then the fail popup are closed through their
			// buttons, and Quit goes back to the map.
			Command("key L");
			Command("wait 5");
			Command("click Main/PopupManager_uGUI/canvas/FailConfirmationPopup(Clone)/closeButton");
			Command("wait 2");
			Command("click GameScreen/FailPopup(Clone)/buttonQuit");
			Command("wait 4");
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
			// The same panel object, kept from before the level, is active again on the map.
			Assert.True(daily.gameObject.activeSelf);
		}
	}

	[Fact]
	public void MapShowsTheNodesStarsAndThePlayersMarker()
	{
		using (TestGame game = TestGame.Boot())
		{
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
			// On a fresh start only the first node is enabled.
			Assert.False(GameObject.Find("Map/Chapter1/Level1").GetComponent<TALLANOR.ButtonWithStar>().disabled);
			Assert.True(GameObject.Find("Map/Chapter1/Level2").GetComponent<TALLANOR.ButtonWithStar>().disabled);

			// The first level won with two stars, as the win popup records it.
			CollectiveManager.SetLevelStar(1, 2);
			// The star, the unlock and the dirty mark are all set, and a frame passes before the
			// restart, so the reloaded map reads them.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			InventoryManager.Instance.SetDirty();
			Host.Step();
			game.Restart();

			Transform first = GameObject.Find("Map/Chapter1/Level1").transform;
			Transform second = GameObject.Find("Map/Chapter1/Level2").transform;
			Assert.False(second.GetComponent<TALLANOR.ButtonWithStar>().disabled);
			// Two stars light Star2 but not Star3.
			Assert.True(first.Find("Anim/Stars/Star2").gameObject.activeSelf);
			Assert.False(first.Find("Anim/Stars/Star3").gameObject.activeSelf);
			// The map's total star count is the sum over levels, which here is 2.
			Assert.Equal("2", Object.FindObjectOfType<LevelSelectGUI>().TxtStarCount.Text);
			Transform marker = GameObject.Find("Map").transform.Find("UserIndPrefab(Clone)");
			// Only x and y are compared: the marker stands on the second node, the last one
			// unlocked.
			Assert.Equal(second.localPosition.x, marker.localPosition.x);
			Assert.Equal(second.localPosition.y, marker.localPosition.y);
		}
	}

	[Fact]
	public void TappingANodeOpensItsBriefAndPlayLoadsTheGameScreen()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The avatar walks to the node first (it stands on the level selected last), then the brief opens.
			Command("click Map/Chapter1/Level1");
			// Run(2.5f) is 75 frames, covering the avatar's walk and the brief opening.
			Host.Run(2.5f);
			BriefPopup brief = Shown<BriefPopup>();
			Assert.NotNull(brief);
			Assert.Equal("LEVEL 1", brief.titleText.Text);
			// An open brief puts the scene state in BriefingScene; closing it returns to
			// AdventureScene, as the close test checks.
			Assert.Equal(SceneStateManager.SceneStateType.BriefingScene, SceneStateManager.CurrentScene);

			Command("click LevelSelect1/BriefPopup(Clone)/buttonPlay");
			Host.Run(2f);
			Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);
			Assert.Equal(1, LevelDataManager.GetSelectedLevelData().id);
			// Pressing Play counts one play of level 1.
			Assert.Equal(1, UserProgressHandler.GetInstance().Controller.GetLevelPlayCount(1));
		}
	}

	[Fact]
	public void ClosingTheBriefReturnsToTheMap()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The close button shows from the third level on (DisplayAssetSequenceData).
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			// Levels 2 and 3 are unlocked and the game restarted, so the avatar stands on the
			// third node and the brief gets its close button.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(2);
			game.Restart();

			// The avatar walks from the third node to the second, then the brief opens.
			Command("click Map/Chapter1/Level2");
			Host.Run(2.5f);
			Assert.Equal("LEVEL 2", Shown<BriefPopup>().titleText.Text);

			Command("click LevelSelect1/BriefPopup(Clone)/buttonClose");
			// 1.5 seconds (45 frames) lets the brief's closing finish before it is checked as
			// gone.
			Host.Run(1.5f);
			Assert.Null(Shown<BriefPopup>());
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
			Assert.Equal(SceneStateManager.SceneStateType.AdventureScene, SceneStateManager.CurrentScene);
		}
	}

	[Fact]
	public void ALockedNodeOpensNoBrief()
	{
		using (TestGame game = TestGame.Boot())
		{
			Command("click Map/Chapter1/Level2");
			Host.Run(2.5f);
			// The click on a locked node leaves no brief open.
			Assert.Null(Shown<BriefPopup>());
		}
	}

	[Fact]
	public void DraggingScrollsTheMap()
	{
		using (TestGame game = TestGame.Boot())
		{
			float before = SceneManager.inst.currentScene.transform.position.y;
			// Five drag points 50 pixels apart, all on the same x.
			Command("drag 320 700 320 650 320 600 320 550 320 500");
			Host.Run(0.5f);
			// Only the direction is checked: the scene's y grows after the drag.
			Assert.True(SceneManager.inst.currentScene.transform.position.y > before);
		}
	}

	[Fact]
	public void AGoldPackBoughtFromTheMapAnswersUnpaid()
	{
		using (TestGame game = TestGame.Boot())
		{
			int gold = PPLSDK.GoldStore.GetGoldLeft();
			Command("click LevelSelect1/MapGUI/BtnGold");
			Host.Run(0.5f);
			Assert.NotNull(Shown<BuyGoldPopup>());

			Command("click LevelSelect1/BuyGoldPopup(Clone)/Anim/Packs/Pack1");
			Host.Run(0.5f);
			// The pack answers unpaid, so the gold is the same as before the tap.
			Assert.Equal(gold, PPLSDK.GoldStore.GetGoldLeft());

			Command("click LevelSelect1/BuyGoldPopup(Clone)/buttonClose");
			Host.Run(1.5f);
			Assert.Null(Shown<BuyGoldPopup>());
		}
	}

	[Fact]
	public void HowToPlayOpensFromTheSideBarAndCloses()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The side bar is folded until the option button opens it.
			Command("click LevelSelect1/MapGUI/BtnHow");
			Host.Run(0.5f);
			// While the side bar is folded, the first click on BtnHow opens nothing.
			Assert.Null(Shown<HowToPlayPopup>());
			Command("click LevelSelect1/MapGUI/BtnOption");
			Host.Run(0.5f);
			Command("click LevelSelect1/MapGUI/BtnHow");
			Host.Run(0.5f);
			Assert.NotNull(Shown<HowToPlayPopup>());

			Command("click LevelSelect1/How2PlayPopup(Clone)/ButtonOk");
			Host.Run(1.5f);
			Assert.Null(Shown<HowToPlayPopup>());
		}
	}

	[Fact]
	public void MessagesOfAGuestAskToConnectFirst()
	{
		using (TestGame game = TestGame.Boot())
		{
			Command("click LevelSelect1/MapGUI/BtnMail");
			Host.Run(0.5f);
			// A guest gets the connect prompt instead of the message center.
			Assert.Null(Shown<MessageCenterPopup>());
			Assert.NotNull(Shown<FirstFacebookPromptPopup>());
		}
	}

	[Fact]
	public void AfterSigningInMessagesOpenAnEmptyMessageCenter()
	{
		using (TestGame game = TestGame.Boot())
		{
			Command("click LevelSelect1/MapGUI/BtnFacebook");
			Host.Run(2f);
			// The Facebook button leaves a valid session after 2 seconds.
			Assert.True(CYROTO.IsLoggedInWithValidSession);

			Command("click LevelSelect1/MapGUI/BtnMail");
			Host.Run(0.5f);
			MessageCenterPopup messages = Shown<MessageCenterPopup>();
			Assert.NotNull(messages);
			// The center opens with no message bars.
			Assert.Empty(messages.GetComponentsInChildren<TALLANOR.Button2DMessageBar>());

			// The inbox is empty here; two requests as a server answers them become two bars.
			List<Request> requests = new List<Request>
			{
				new Request { fromSocialId = "friend-1", actionType = Request.RequestActionType.Send, itemType = Request.ItemType.Heart },
				new Request { fromSocialId = "friend-2", actionType = Request.RequestActionType.Ask, itemType = Request.ItemType.Heart }
			};
			// setupMessage is private, so it is reached through reflection. The list is passed as
			// its one argument, in place of what a server would answer.
			typeof(MessageCenterPopup).GetMethod("setupMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(messages, new object[] { requests });
			// Bars are compared with the requests in order, so each request gets one bar, in the
			// list's order.
			Assert.Equal(requests, messages.GetComponentsInChildren<TALLANOR.Button2DMessageBar>().Select(bar => bar.Request));
			Assert.False(messages.NoMessageText.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AStoryWaitsOnlyAFewSecondsForAnImageHostThatDoesNotAnswer()
	{
		// The host takes the connection and never answers.
		TcpListener host = new TcpListener(IPAddress.Loopback, 0);
		// Port 0 lets the system pick a free port. The listener takes connections into its backlog
		// but never reads or writes, so a client waits for an answer that never comes.
		host.Start();
		try
		{
			// The chosen port is known only once Start has run.
			string image = "http://127.0.0.1:" + ((IPEndPoint)host.LocalEndpoint).Port + "/Default.png";
			Stopwatch clock = Stopwatch.StartNew();
			// webFileExists is a private static method, so it is invoked with no instance.
			object exists = typeof(FacebookFeedHelper).GetMethod("webFileExists", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { image });
			Assert.False((bool)exists);
			// InRange is inclusive, so the check fails only if the call took more than 10 seconds.
			Assert.InRange(clock.Elapsed.TotalSeconds, 0, 10);
		}
		finally
		{
			// Stop runs in finally, so the port is released even when an assert fails.
			host.Stop();
		}
	}

	/// <summary>What winning the level with three stars leaves behind, then the win popup's Next.</summary>
	static void WinAndGoBackToTheMap(int level)
	{
		CollectiveManager.SetLevelStar(level, 3);
		// The flag marks a just-won level for the map to act on; the map clears it, as the win
		// test asserts afterwards.
		UserItemHandler.GetInstance().Controller.IsJustPassLevel = true;
		UserProgressHandler.GetInstance().Controller.UnlockNextLevel(level);
		// Loading LevelSelect stands in for the win popup's Next.
		SceneManager.inst.LoadScene("LevelSelect");
	}

	[Fact]
	public void AfterAWinTheMapRevealsTheNextNodeAndOpensItsChest()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			game.Restart();

			WinAndGoBackToTheMap(2);
			// 6 seconds (180 frames) covers the reveal, the avatar's move and the chest opening.
			Host.Run(6f);

			Assert.False(UserItemHandler.GetInstance().Controller.IsJustPassLevel);
			Assert.False(GameObject.Find("Map/Chapter1/Level3").GetComponent<TALLANOR.ButtonWithStar>().disabled);
			// The third node has a chest (BoosterChestData.xml): it opens and shows its reward.
			BoosterChestPopup chest = Shown<BoosterChestPopup>();
			Assert.NotNull(chest);
			// The chest opens as a blocking popup.
			Assert.True(PopupManager_uGUI.inst.IsBlockingPopupActive());

			Tap(chest.transform.Find("RootContainer/Main/ButtonContainer/ButtonCheck").gameObject);
			Host.Run(1.5f);

			// Then the item that came new with the win is described.
			StuffDescriptionPopup described = Object.FindObjectsOfType<StuffDescriptionPopup>().Single(popup => popup.popupActive);
			Tap(described.transform.Find("RootContainer/Main/ButtonContainer/ButtonCheck").gameObject);
			Host.Run(1.5f);
			// Once both popups are confirmed, nothing blocks the map.
			Assert.False(PopupManager_uGUI.inst.IsBlockingPopupActive());
		}
	}

	/// <summary>
	/// Boots with the map reached up to the first chapter's gate and the first four levels won with
	/// the given stars each, folds the daily panel if it opened, taps the gate and then one of its buttons.
	/// </summary>
	static void TapTheGatesButton(TestGame game, int starsPerLevel, string button = "StarsButton")
	{
		// 10001 is the id of the first chapter's gate node, clicked below as Level10001.
		UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(10001);
		for (int level = 1; level <= 4; level++)
		{
			// Four levels at the given stars each, so the total is four times starsPerLevel.
			CollectiveManager.SetLevelStar(level, starsPerLevel);
		}
		InventoryManager.Instance.SetDirty();
		Host.Step();
		game.Restart();
		Host.Run(2f);
		if (PopupManager_uGUI.inst.IsBlockingPopupActive())
		{
			Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
		}

		Command("click Map/Chapter1/Level10001");
		Host.Run(3f);
		StarUnlockGatePopup gate = Shown<StarUnlockGatePopup>();
		Assert.NotNull(gate);
		Tap(gate.transform.Find(button).gameObject);
		// 7 seconds (210 frames) lets the gate's answer play out before the caller checks it.
		Host.Run(7f);
	}

	[Fact]
	public void EnoughStarsOpenTheChapterGate()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The gate asks for 8 stars (GateStarData.json).
			TapTheGatesButton(game, 2);
			// 4 × 2 = 8 stars meets the ask. The gate passes and node 5 becomes the last one
			// unlocked.
			Assert.True(UserProgressHandler.GetInstance().Controller.CanPassGate(10001));
			Assert.Equal(5, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
			Assert.Null(Shown<StarUnlockGatePopup>());
		}
	}

	[Fact]
	public void TooFewStarsLeaveTheChapterGateShut()
	{
		using (TestGame game = TestGame.Boot())
		{
			TapTheGatesButton(game, 1);
			Assert.False(UserProgressHandler.GetInstance().Controller.CanPassGate(10001));
			// 4 × 1 = 4 stars falls short. The last unlocked node stays the gate and its popup
			// stays open.
			Assert.Equal(10001, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
			Assert.NotNull(Shown<StarUnlockGatePopup>());
		}
	}

	[Fact]
	public void TheGatesGoldButtonChargesThePriceOfTheMissingStars()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Three stars missing at 20 gold each: 60 shown and taken, out of 65.
			PPLSDK.GoldStore.GiveGold(65 - PPLSDK.GoldStore.GetGoldLeft());
			TapTheGatesButton(game, 1, "GoldButton");
			Assert.True(UserProgressHandler.GetInstance().Controller.CanPassGate(10001));
			// 65 − 60 leaves 5.
			Assert.Equal(5, PPLSDK.GoldStore.GetGoldLeft());
		}
	}

	/// <summary>Taps a map portal, then the world picker's OK, and waits out the flight.</summary>
	static void TakePortal(string portal)
	{
		// The portal sits in whichever LevelSelect scene is loaded, so the path starts with that
		// scene's name.
		Command("click " + SceneManager.inst.currentSceneName + "/" + portal);
		Host.Run(0.5f);
		WorldTransitionPopup picker = Shown<WorldTransitionPopup>();
		Assert.NotNull(picker);
		Command("click " + SceneManager.inst.currentSceneName + "/WorldTransitionPopup(Clone)/ButtonOK");
		// 6 seconds (180 frames) covers the flight to the other world.
		Host.Run(6f);
	}

	[Fact]
	public void PastTheFirstWorldTheMapsPortalsLeadBetweenTheWorlds()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The first level of the second world reached: a new session lands on its map.
			UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(9);
			// Progress at level 9 and a restart, then 2 seconds (60 frames) for the map to load
			// before the daily panel is folded.
			game.Restart();
			Host.Run(2f);
			if (PopupManager_uGUI.inst.IsBlockingPopupActive())
			{
				Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
			}
			Assert.Equal("LevelSelect2", SceneManager.inst.currentSceneName);

			TakePortal("ButtonGoBack");
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
			// A finished flight leaves no approach pending on the map.
			Assert.Equal(LevelSelect.ApproachMapType.None, LevelSelect.approachMapType);
			// The first world's back portal leads nowhere.
			Command("click LevelSelect1/ButtonGoBack");
			Host.Run(0.5f);
			// No world picker opens, and the scene stays the first world.
			Assert.Null(Shown<WorldTransitionPopup>());

			TakePortal("ButtonGoForth");
			Assert.Equal("LevelSelect2", SceneManager.inst.currentSceneName);
			Assert.Equal(LevelSelect.ApproachMapType.None, LevelSelect.approachMapType);
			// The second world's first level is enabled after flying back to it.
			Assert.False(GameObject.Find("Map/Chapter3/Level9").GetComponent<TALLANOR.ButtonWithStar>().disabled);
		}
	}

	[Fact]
	public void OpeningTheFirstWorldsLastGateFliesToTheSecondWorld()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The gate after the first world's last level asks for 16 stars (GateStarData.json).
			UserProgressController progress = UserProgressHandler.GetInstance().Controller;
			// Progress up to the second gate; eight levels at 2 stars each give 16, exactly the
			// ask.
			progress.UnlockAllLevelToLevelId(10002);
			for (int level = 1; level <= 8; level++)
			{
				CollectiveManager.SetLevelStar(level, 2);
			}
			InventoryManager.Instance.SetDirty();
			Host.Step();
			game.Restart();
			Host.Run(2f);
			if (PopupManager_uGUI.inst.IsBlockingPopupActive())
			{
				Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
			}
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);

			Command("click Map/Chapter2/Level10002");
			Host.Run(3f);
			Tap(Shown<StarUnlockGatePopup>().transform.Find("StarsButton").gameObject);
			// 12 seconds (360 frames) covers the gate opening and the flight to the second world.
			Host.Run(12f);

			Assert.Equal("LevelSelect2", SceneManager.inst.currentSceneName);
			// Node 9 becomes the last unlocked; level 10 stays disabled.
			Assert.Equal(9, progress.GetLastUnlockedNodeId());
			Assert.Equal(LevelSelect.ApproachMapType.None, LevelSelect.approachMapType);
			Assert.False(GameObject.Find("Map/Chapter3/Level9").GetComponent<TALLANOR.ButtonWithStar>().disabled);
			Assert.True(GameObject.Find("Map/Chapter3/Level10").GetComponent<TALLANOR.ButtonWithStar>().disabled);
		}
	}

	[Fact]
	public void AfterTheBossLevelTheMapMovesOnToTheChaptersGate()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(8);
			game.Restart();

			// Past level 8 the daily quests open first; the avatar moves on once they are folded.
			WinAndGoBackToTheMap(8);
			// The daily panel is waited for and folded before the avatar can move on.
			Host.Run(2f);
			Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
			Host.Run(6f);

			Assert.False(UserItemHandler.GetInstance().Controller.IsJustPassLevel);
			// The gate node is enabled after the win and opens its popup when clicked.
			Assert.False(GameObject.Find("Map/Chapter2/Level10002").GetComponent<TALLANOR.ButtonWithStar>().disabled);
			Command("click Map/Chapter2/Level10002");
			Host.Run(3f);
			Assert.NotNull(Shown<StarUnlockGatePopup>());
		}
	}

	[Fact]
	public void TheSideBarsSoundAndMusicSwitchesOutliveARestart()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The side bar has to be opened before its switches can be clicked.
			Command("click LevelSelect1/MapGUI/BtnOption");
			Host.Run(0.5f);
			Command("click LevelSelect1/MapGUI/BtnSound");
			Command("click LevelSelect1/MapGUI/BtnMusic");
			// Both switches are read straight after the clicks, with no frame run in between.
			Assert.False(GameSetting.GetSwtich(GameSettingSwtichType.Sound));
			Assert.False(GameSetting.GetSwtich(GameSettingSwtichType.Music));

			game.Restart();
			LevelSelectGUI gui = Object.FindObjectOfType<LevelSelectGUI>();
			// After the restart, the switch buttons show the saved off state.
			Assert.False(((TALLANOR.Button2DSwitch)gui.BtnSound).IsOn);
			Assert.False(((TALLANOR.Button2DSwitch)gui.BtnMusic).IsOn);
			// The brief's opening sound is not played.
			Command("click Map/Chapter1/Level1");
			Host.Run(2.5f);
			Assert.NotNull(Shown<BriefPopup>());
			// With sound off, the brief opens without playing any sound.
			Assert.Null(AudioManager.inst.LastPlayedSound);
		}
	}

	[Fact]
	public void ALoadShowsATipFromTheTexts()
	{
		using (TestGame game = TestGame.Boot())
		{
			SceneManager.inst.LoadScene("LevelSelect");
			// Run(0.4f) is 12 frames (0.4 × 30 = 12, and 0.001 off keeps the ceiling at 12),
			// enough to catch the loader while it is up.
			Host.Run(0.4f);
			TextMesh tip = Shown<JungleMiniLoader>().GetComponentInChildren<TextMesh>();
			Assert.StartsWith("LoaderTip", tip.name);
			// The tip's text is the localized text keyed by the object's name without "(Clone)".
			Assert.Equal(Localization.T(tip.name.Replace("(Clone)", "")), tip.text);
		}
	}

	[Fact]
	public void TheBriefOfASecondWorldLevelSetsUpItsRewardsAndTheRest()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Progress up to level 11, so the second world's map loads with level 10 open.
			UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(11);
			game.Restart();
			Host.Run(2f);
			if (PopupManager_uGUI.inst.IsBlockingPopupActive())
			{
				Tap(Shown<DailyAchievementPopup>().transform.Find("CloseButton").gameObject);
			}

			Command("click Map/Chapter3/Level10");
			Host.Run(3f);
			BriefPopup brief = Shown<BriefPopup>();
			Assert.NotNull(brief);
			// The brief of a second-world level opens with its own title.
			Assert.Equal("LEVEL 10", brief.titleText.Text);
			// Set up after the rewards.
			Assert.Equal(Localization.T("BriefPopupEquipmentTitle"), brief.transform.Find("Anim/Content/ItemSelectionGrp/HeaderText/Text").GetComponent<TextCtrl>().Text);
		}
	}

	[Fact]
	public void TheHolidayIntroOpensUnderTheNameItIsSpawnedByAndCloses()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The intro is spawned straight through the popup manager rather than from a map
			// button.
			PopupInSceneManager.inst.SpawnPopup(PopupType.AdventIntroInAdventurePopup, string.Empty, null);
			Host.Run(0.5f);
			AdventIntroPopup intro = Shown<AdventIntroPopup>();
			Assert.NotNull(intro);

			// The path uses the name the popup was spawned under, whatever that is.
			Command("click LevelSelect1/" + intro.name + "/buttonOk");
			Host.Run(1.5f);
			// After closing, no popup is left in the scene manager.
			Assert.True(PopupInSceneManager.inst.IsClean());
		}
	}
}
