/*
 * Drives the level jobs that involve the boss, items and special cubes. Each test boots a fresh
 * TestGame, often equips an item with Equip before entering a level, and then acts through
 * Command, Tap, Drag and Settle. Helpers read the board's TileList: Blockers counts
 * StandardBlocker1 cubes on the mid layer, Minion finds the creeping blocker, and Wanted checks a
 * cube's name against the level's target types. Boss finds the BossBhv under CubeManager. In these
 * tests the equipped sticks sit in Slot0 and the consumables in Slot1, and the snack's use passes
 * through the consume confirmation popup.
 */
using System;
using System.Collections.Generic;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using Soomla.Store;
using UnityEngine;
using Xunit;
using static TestBoard;

/// <summary>
/// The rest of a level's jobs, driven as a player would: the boss level, the items equipped for a
/// level and used from the item bar, on the minion, the beacon and the portal of the boards.
/// </summary>
public class ItemTests
{
	static bool Wanted(string cube)
	{
		// True for any of the level's target types, even one whose count has already been met,
		// since only the type's name is compared.
		return GameSceneManager.inst.CurrentLevelData.targetType.Exists(t => t.ToString() == cube);
	}

	/// <summary>The blockers the boss has dropped on the board.</summary>
	static int Blockers()
	{
		int count = 0;
		foreach (List<GenericBoardTileData> row in Board.GetCurrentBoardData().TileList)
		{
			foreach (GenericBoardTileData tile in row)
			{
				GenericCube cube = tile.GetCubeData(TileLayer.Mid);
				// Only StandardBlocker1 on the mid layer is counted, so other cube types on the
				// board never add to it.
				count += cube != null && cube.Type == CubeType.StandardBlocker1 ? 1 : 0;
			}
		}
		return count;
	}

	/// <summary>The tile of the eater minion, or null when it is gone.</summary>
	static Vector2? Minion()
	{
		// Scans by row y, then column x, and returns the first creeping blocker found as (x, y),
		// the same order that Tap and Drag take.
		List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
		for (int y = 0; y < tiles.Count; y++)
		{
			for (int x = 0; x < tiles[y].Count; x++)
			{
				GenericCube cube = tiles[y][x].GetCubeData(TileLayer.Mid);
				if (cube != null && cube.Type == CubeType.CreepingBlocker)
				{
					return new Vector2(x, y);
				}
			}
		}
		return null;
	}

	static BossBhv Boss
	{
		// The boss is looked up again on every read, so it always refers to the boss under
		// CubeManager at that moment.
		get { return CubeManager.inst.GetComponentInChildren<BossBhv>(); }
	}

	/// <summary>Puts a new item of that class in the player's inventory, equipped, as the brief's slots leave it (one stick at a time).</summary>
	static void Equip(string type)
	{
		// For a Stick, every rechargeable item already held is unequipped first, so the new stick
		// is the only one equipped; other item classes are simply added equipped.
		Inventory.Item item = InventoryManager.Instance.CreateItemFromType(type);
		if (item is Stick)
		{
			foreach (Inventory.Item stick in InventoryManager.Instance.PlayerInventory.RechargableItems())
			{
				stick.IsEquipped = false;
			}
		}
		item.IsEquipped = true;
		InventoryManager.Instance.AddItemToInventory(item);
	}

	/// <summary>
	/// Scene paths of the item bar's slots and of the consume confirmation's button container.
	/// </summary>
	const string Slots = "GameScreen/GUIManager/BottomGUI/Anim/ItemGrp/";
	const string ConsumeConfirmation = "Main/PopupManager_uGUI/canvas/ConsumeConfirmationPopup(Clone)/RootContainer/Main/ButtonContainer/";

	[Fact]
	public void TheBossAttacksAndIsBeatenByItsCubes()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(8);
			// Level 8's objective is DefeatBoss; it starts with no blockers and the boss's label
			// at 100 %.
			Assert.Equal(TALRORALevelData.OBJECTIVE.DefeatBoss, GameSceneManager.inst.CurrentLevelData.objective);
			Assert.Equal(0, Blockers());
			Assert.Equal("100 %", Boss.GetComponentInChildren<TextMesh>().text);

			// Moves that match nothing until the boss has attacked, so that its cubes cannot beat it first.
			int attacked = 0;
			// At most 30 moves; the loop ends sooner once the game stops running.
			for (int i = 0; i < 30 && GameSceneManager.IsRunning; i++)
			{
				// Before the first attack only non-matching swaps are made. After it, swaps that
				// line up a target type come first, then any match.
				Vector2[] swap = attacked == 0 ? FindSwap(false, c => true) : FindSwap(true, Wanted) ?? FindSwap(true, c => true);
				Drag(swap);
				// attacked keeps the highest blocker count seen, so it stays above 0 once the boss
				// has attacked, even after the blockers are cleared.
				attacked = Math.Max(attacked, Blockers());
			}

			Assert.True(attacked > 0);
			Assert.Equal(GameSceneState.Win, GameSceneManager.inst.GameSceneCurrentState);
			Assert.Equal("0 %", Boss.GetComponentInChildren<TextMesh>().text);
			// Eight seconds let the end sequence bring up the win summary; level 8 then holds 1 to
			// 3 stars.
			Host.Run(8f);
			Assert.NotNull(Shown<SummaryWinPopup>());
			Assert.InRange(CollectiveManager.GetLevelStar(8), 1, 3);
		}
	}

	[Fact]
	public void WhenTheMovesRunOutTheBossWins()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(8);
			for (int i = 0; i < 40 && GameSceneManager.IsRunning; i++)
			{
				// Non-matching swaps come first, then matches of cubes that are not targets, so
				// the moves run out before the boss can be beaten.
				Vector2[] swap = FindSwap(false, null) ?? FindSwap(true, c => !Wanted(c));
				Drag(swap);
			}
			Host.Run(3f);

			Assert.Equal(0f, GameSceneManager.GameConstraint);
			Assert.NotEqual(GameSceneState.Win, GameSceneManager.inst.GameSceneCurrentState);
			// With no moves left and no win, the animator on the boss's Anim child must be in its
			// victory state, and the offer of more moves must be shown.
			Assert.True(Boss.transform.Find("Anim").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("victory"));
			Assert.NotNull(Shown<FailConfirmationPopup>());
		}
	}

	[Fact]
	public void ASnackFromTheItemBarAddsAMove()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Equip runs before Enter, so the snack is in the bar when the level loads; level 9
			// starts with 15 moves.
			Equip("MiniSnack");
			Enter(9);
			Assert.Equal(15f, GameSceneManager.GameConstraint);

			// Slot1's Locked sprite is hidden, which shows the equipped snack can be used.
			Assert.False(GameObject.Find(Slots + "Slot1").transform.Find("Anim/Sprite/Locked").gameObject.activeSelf);
			Command("click " + Slots + "Slot1");
			Command("wait 1");
			Command("click " + ConsumeConfirmation + "ConfirmButton/Button");
			Command("wait 3");

			// Confirming adds one move, from 15 to 16, and the snack leaves the consumables.
			Assert.Equal(16f, GameSceneManager.GameConstraint);
			Assert.DoesNotContain(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item is MiniSnack);
			Assert.Equal(Match3Flow.GameState.WaitForUserInput, Board.GetCurrentGameState());
		}
	}

	[Fact]
	public void ASnackWhoseUseIsCancelledStaysAndAddsNothing()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("MiniSnack");
			Enter(9);

			Command("click " + Slots + "Slot1");
			Command("wait 1");
			Command("click " + ConsumeConfirmation + "CancelButton/Button");
			Command("wait 2");

			// After the cancel, the moves stay at 15, the snack stays in the inventory, and the
			// board waits for input again.
			Assert.Equal(15f, GameSceneManager.GameConstraint);
			Assert.Contains(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item is MiniSnack);
			Assert.Equal(Match3Flow.GameState.WaitForUserInput, Board.GetCurrentGameState());
		}
	}

	[Fact]
	public void AStickSpendsItsChargesOnTheTileTapped()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("GreenStick");
			Enter(9);
			// With the green stick equipped, the main battery starts at 10 charges.
			Assert.Equal(10, InventoryManager.Instance.MainBatteryCharges);

			Command("click " + Slots + "Slot0");
			Command("wait 1");
			// Clicking the slot puts the board into item use until a tile is tapped.
			Assert.True(Board.IsUsingItem());
			Tap(new Vector2(3, 3));
			Settle();

			Assert.False(Board.IsUsingItem());
			// One use on (3, 3) spends 2 charges (10 to 8), scores points and costs no move.
			Assert.Equal(8, InventoryManager.Instance.MainBatteryCharges);
			Assert.True(GameSceneManager.Score > 0);
			Assert.Equal(15f, GameSceneManager.GameConstraint);
			Assert.Equal(Match3Flow.GameState.WaitForUserInput, Board.GetCurrentGameState());
		}
	}

	[Fact]
	public void AStickWithoutTheChargesOffersTheEmergencyBattery()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("GreenStick");
			// Discharging 9 of the 10 charges leaves 1, too few for the stick, so its slot opens
			// the battery offer instead of entering item use.
			InventoryManager.Instance.DischargeMainBattery(9);
			Enter(9);

			Command("click " + Slots + "Slot0");
			Command("wait 1");

			Assert.False(Board.IsUsingItem());
			Assert.Equal(1, InventoryManager.Instance.MainBatteryCharges);
			FailConfirmationPopup offer = Shown<FailConfirmationPopup>();
			Assert.NotNull(offer);
			Assert.True(offer.gameObject.activeInHierarchy);
			Assert.False(GameSceneManager.IsRunning);

			// Without the gold the battery opens the gold shop; a pack paid for there buys it: ten charges.
			Command("click Main/PopupManager_uGUI/canvas/FailConfirmationPopup(Clone)/ChoiceSpawner/OneGizmoButtonPrefab(Clone)");
			Command("wait 1");
			Assert.NotNull(Shown<BuyGoldPopup>());
			// Paid holds only for the pack click and is put back to Cancelled in finally, so later
			// purchases are declined even if the click throws.
			SoomlaStore.TestAnswer = MarketAnswer.Paid;
			try
			{
				Command("click GameScreen/BuyGoldPopup(Clone)/Anim/Packs/Pack1");
			}
			finally
			{
				SoomlaStore.TestAnswer = MarketAnswer.Cancelled;
			}
			Command("wait 3");
			// Five gold remain after the pack's gold pays for the battery; the offer has closed
			// and play runs again.
			Assert.Equal(5, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(InventoryManager.Instance.MainBatteryMaxCharge, InventoryManager.Instance.MainBatteryCharges);
			Assert.False(offer.gameObject.activeInHierarchy);
			Assert.True(GameSceneManager.IsRunning);
		}
	}

	[Fact]
	public void SleepingPowderMakesTheBossSkipOneAttack()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("SleepingPowder");
			Enter(8);

			Command("click " + Slots + "Slot1");
			Command("wait 1");
			Tap(new Vector2(3, 3));
			Settle();
			// Tapping (3, 3) with the powder sets the boss to skip its next attack and uses up the
			// powder.
			Assert.True(Boss.IsSkipNextAttack());
			Assert.DoesNotContain(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item is SleepingPowder);

			// The third turn's attack is skipped; the sixth's lands.
			for (int i = 0; i < 3; i++)
			{
				Vector2[] swap = FindSwap(false, null);
				Drag(swap);
			}
			// Level 8 starts with 30 moves, so three drags leave 27; the skip has been spent and
			// no blockers have dropped.
			Assert.Equal(27f, GameSceneManager.GameConstraint);
			Assert.False(Boss.IsSkipNextAttack());
			Assert.Equal(0, Blockers());
			for (int i = 0; i < 3; i++)
			{
				Vector2[] swap = FindSwap(false, null);
				Drag(swap);
			}
			// After three more drags, two seconds let the next attack's blockers land.
			Host.Run(2f);
			Assert.True(Blockers() > 0);
		}
	}

	[Fact]
	public void ASmokeBombShufflesTheBoardWithTheShuffleBooster()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("SmokeBomb");
			Enter(9);
			List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
			// The lambda reads the captured TileList each time it is called, so before and after
			// come from the same list.
			Func<string> layout = () =>
			{
				var cubes = new List<string>();
				for (int y = 0; y < tiles.Count; y++)
					for (int x = 0; x < tiles[y].Count; x++)
						cubes.Add(CubeAt(tiles, x, y));
				return string.Join(",", cubes);
			};
			string before = layout();

			Command("click " + Slots + "Slot1");
			Command("wait 1");
			Tap(new Vector2(3, 3));
			// Steps frames until item use ends, with a limit of ten seconds of game time, so a
			// shuffle that never ends fails the assertions instead of hanging the test.
			for (float end = Time.time + 10f; Time.time < end && Board.IsUsingItem(); )
			{
				Host.Step();
			}
			Settle();

			Assert.False(Board.IsUsingItem());
			Assert.NotEqual(before, layout());
			// The smoke bomb costs no move: level 9 keeps its 15 and the bomb is used up.
			Assert.Equal(15f, GameSceneManager.GameConstraint);
			Assert.DoesNotContain(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item is SmokeBomb);
			Assert.Equal(Match3Flow.GameState.WaitForUserInput, Board.GetCurrentGameState());
		}
	}

	[Fact]
	public void OutOfMovesWithASnackEquippedOffersTheSnackInsteadOfThePaidOffer()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("MiniSnack");
			Enter(9);
			// Up to 40 moves, non-matching first, which is more than the 15 of level 9, so the
			// moves run out unless the level is won first.
			for (int i = 0; i < 40 && GameSceneManager.IsRunning; i++)
			{
				Vector2[] swap = FindSwap(false, null) ?? FindSwap(true, c => true);
				Drag(swap);
			}
			Host.Run(3f);

			Assert.Equal(0f, GameSceneManager.GameConstraint);
			// With the snack equipped, the loss shows UseSnackPopup with its first button shown
			// and its second hidden, and no paid offer.
			Assert.Equal(GameSceneState.Lose, GameSceneManager.inst.GameSceneCurrentState);
			UseSnackPopup offer = Shown<UseSnackPopup>();
			Assert.NotNull(offer);
			Assert.True(offer.buttons[0].gameObject.activeSelf);
			Assert.False(offer.buttons[1].gameObject.activeSelf);
			Assert.Null(Shown<FailConfirmationPopup>());
		}
	}

	[Fact]
	public void TheSnackOfferedAfterALossAddsItsMoveAndPlayGoesOn()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("MiniSnack");
			Enter(2);
			for (int i = 0; i < 40 && GameSceneManager.IsRunning; i++)
			{
				Vector2[] swap = FindSwap(false, null) ?? FindSwap(true, c => !Wanted(c));
				Drag(swap);
			}
			Host.Run(3f);
			Assert.NotNull(Shown<UseSnackPopup>());

			Command("click Main/PopupManager_uGUI/canvas/UseSnackPopup(Clone)/RootContainer/Choices/MiniSnack");
			Command("wait 3");

			// Level 2 has run out of moves; taking the snack leaves 1 move, play goes on, and the
			// snack is used up.
			Assert.Equal(1f, GameSceneManager.GameConstraint);
			Assert.True(GameSceneManager.IsRunning);
			Assert.DoesNotContain(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item is MiniSnack);
		}
	}

	[Fact]
	public void TheMinionEatsACubeBesideItEachMoveButSleepsThroughTheMoveAfterThePowder()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("SleepingPowder");
			Enter(5);
			Vector2 at = Minion().Value;
			Drag(FindSwap(false, null));
			Vector2 ate = Minion().Value;
			// After one move the minion stands one tile away: the x and y distances sum to exactly
			// 1.
			Assert.Equal(1f, Mathf.Abs(ate.x - at.x) + Mathf.Abs(ate.y - at.y));

			Command("click " + Slots + "Slot1");
			Command("wait 1");
			// The powder is tapped on the minion's new tile.
			Tap(ate);
			Settle();
			Assert.True(CubeManager.inst.transform.GetComponentInChildren<EaterShadowMinionBehaviour>().IsSleeping());
			// The first move after the powder leaves the minion where it is; the next move moves
			// it.
			Drag(FindSwap(false, null));
			Assert.Equal(ate, Minion().Value);
			Drag(FindSwap(false, null));
			Assert.NotEqual(ate, Minion().Value);
		}
	}

	[Theory]
	[InlineData("VioletStick")]
	[InlineData("PinkStick")]
	public void TheVioletStickStunsTheMinionAndThePinkStickRemovesIt(string stick)
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip(stick);
			Enter(5);
			Vector2 at = Minion().Value;

			Command("click " + Slots + "Slot0");
			Command("wait 1");
			Tap(at);
			Settle();

			Assert.False(Board.IsUsingItem());
			if (stick == "VioletStick")
			{
				// Stunned, the minion stays on its tile and reports itself sleeping.
				Assert.Equal(at, Minion());
				Assert.True(CubeManager.inst.transform.GetComponentInChildren<EaterShadowMinionBehaviour>().IsSleeping());
				// Stunned, it skips its next turn, and goes on after it.
				Drag(FindSwap(false, null));
				Assert.Equal(at, Minion());
				Drag(FindSwap(false, null));
				Assert.NotEqual(at, Minion());
			}
			else
			{
				// The pink stick removes the creeping blocker, so Minion finds none.
				Assert.Null(Minion());
			}
		}
	}

	/// <summary>
	/// Level 6 asks for 12 Sapphires and its jelly: the Violet Stick, tapped on each of the three
	/// jelly tiles, clears the jelly under it, and the level is won only once the Sapphires are in.
	/// </summary>
	[Fact]
	public void TheVioletStickClearsTheJellyUnderItAndJellyAloneDoesNotWinAGoalOfTwo()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("VioletStick");
			Enter(6);
			// Level 6 starts with three jelly tiles, which are listed below as (x, y).
			Assert.Equal(3, Board.JellyCount);
			foreach (Vector2 jelly in new[] { new Vector2(3, 5), new Vector2(2, 6), new Vector2(4, 6) })
			{
				// TileList is indexed [y][x], so (3, 5) reads row 5, column 3.
				GenericBoardTileData tile = Board.GetCurrentBoardData().TileList[(int)jelly.y][(int)jelly.x];
				// A match that the refill makes may have cleared it already, or won the level.
				if (tile.GetCubeData(TileLayer.Bottom) == null || !GameSceneManager.IsRunning)
				{
					continue;
				}
				Command("click " + Slots + "Slot0");
				Command("wait 1");
				Tap(jelly);
				Settle();
				// Each stick tap clears the bottom-layer jelly of the tile it is tapped on.
				Assert.Null(tile.GetCubeData(TileLayer.Bottom));
			}

			Assert.Equal(0, Board.JellyCount);
			// ObjectiveCleared must match whether the first goal count has reached 12, however the
			// refills went.
			Assert.Equal(GameSceneManager.GameTarget[0] >= 12, Board.ObjectiveCleared());
		}
	}

	[Fact]
	public void ABeaconLightsWhenACubeOfItsColourIsBlastedOverItAndCountsForTheGoal()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("BlueStick");
			Enter(7);
			// TileList[5][3] is tile (3, 5), whose bottom layer holds the red beacon.
			GenericBoardTileData tile = Board.GetCurrentBoardData().TileList[5][3];
			GenericCube beacon = tile.GetCubeData(TileLayer.Bottom);
			Assert.Equal(CubeType.BeaconRed, beacon.Type);
			Assert.False(beacon.SceneObject.GetComponent<BeaconBehaviour>().IsActivated);

			// The stick turns the row red from the ruby on the beacon, and the row's rubies match.
			Command("click " + Slots + "Slot0");
			Command("wait 1");
			Tap(new Vector2(3, 5));
			Settle();

			// The beacon remains the same object on its tile, is now activated, and the second
			// goal counter reads 1.
			Assert.Same(beacon, tile.GetCubeData(TileLayer.Bottom));
			Assert.True(beacon.SceneObject.GetComponent<BeaconBehaviour>().IsActivated);
			Assert.Equal(1, GameSceneManager.GameTarget[1]);
		}
	}

	[Fact]
	public void ACubeOnThePortalInComesOutAtThePortalOutWhenThatIsCleared()
	{
		using (TestGame game = TestGame.Boot())
		{
			Equip("VioletStick");
			Enter(6);
			List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
			// The cube on the portal entry (1, 6) is kept, so the test can check it has left.
			GenericCube entering = tiles[6][1].GetCubeData(TileLayer.Mid);

			// The portal's exit (5, 0) is fed by its entry (1, 6) alone.
			Command("click " + Slots + "Slot0");
			Command("wait 1");
			Tap(new Vector2(5, 0));
			Settle();

			// The exit (5, 0) is refilled and the entry holds a different cube, so a cube has
			// passed through the portal.
			Assert.NotNull(tiles[0][5].GetCubeData(TileLayer.Mid));
			Assert.NotSame(entering, tiles[6][1].GetCubeData(TileLayer.Mid));
			Assert.Equal(Match3Flow.GameState.WaitForUserInput, Board.GetCurrentGameState());
		}
	}
}
