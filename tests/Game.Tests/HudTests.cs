/*
 * Plays the game screen's HUD as a player would, booting a fresh TestGame in every test and acting
 * through Command strings and TestBoard's helpers: Enter, Drag, Tap, Settle, FindSwap and Shown.
 * Pause opens the in-game options and checks that play has stopped. Layout flattens the board's
 * cubes into one string, so a test can tell whether a booster changed anything. CubesOffTheTiles
 * counts active pooled cubes that no tile refers to. The tests cover the pause menu's switches,
 * help and quit offer, each booster of the bar, the shuffle on boards with caged cubes or
 * blockers, and a booster's info tutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using UnityEngine;
using Xunit;
using static TestBoard;

/// <summary>
/// The game screen's HUD, driven as a player would: the pause menu and its quit offer, the booster bar.
/// </summary>
public class HudTests
{
	/// <summary>
	/// Scene-path prefixes for the options popup spawned on the game screen and for the bar's
	/// buttons, which are named Booster0, Booster1 and so on in bar order.
	/// </summary>
	const string Menu = "GameScreen/OptionPopup(Clone)/";
	const string Bar = "GameScreen/GUIManager/TopGUI/Anim/BoosterGrp/";

	static void Pause()
	{
		// One second after the pause button, the options popup must be shown and the game must
		// have stopped.
		Command("click GameScreen/GUIManager/ButtonPause");
		Command("wait 1");
		Assert.NotNull(Shown<OptionInGamePopup>());
		Assert.False(GameSceneManager.IsRunning);
	}

	/// <summary>The cubes of the board, row by row.</summary>
	static string Layout()
	{
		// Rows are indexed by y, then x, and CubeAt reads each tile's cube, so two layouts are
		// equal only when every tile reads the same in the same place.
		List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
		List<string> cubes = new List<string>();
		for (int y = 0; y < tiles.Count; y++)
		{
			for (int x = 0; x < tiles[y].Count; x++)
			{
				cubes.Add(CubeAt(tiles, x, y));
			}
		}
		// Names are joined with commas in row order; a 2×2 board gives four names.
		return string.Join(",", cubes);
	}

	[Fact]
	public void ThePauseMenuTogglesTheSettingsAndClosesBackToPlay()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 9 starts with 15 moves, so the single drag below leaves 14.
			Enter(9);
			Pause();
			Command("click " + Menu + "buttonMusic");
			Command("click " + Menu + "buttonSound");
			// Each click flips one switch: both are off after one click each, and music is back on
			// after its second click.
			Assert.False(GameSetting.GetSwtich(GameSettingSwtichType.Music));
			Assert.False(GameSetting.GetSwtich(GameSettingSwtichType.Sound));
			Command("click " + Menu + "buttonMusic");
			Assert.True(GameSetting.GetSwtich(GameSettingSwtichType.Music));

			Command("click " + Menu + "buttonClose");
			Command("wait 1");
			Assert.Null(Shown<OptionInGamePopup>());
			Assert.True(GameSceneManager.IsRunning);
			// A non-matching swap is tried first, with a matching one as the fallback; either way
			// it spends a move and shows that play has resumed.
			Drag(FindSwap(false, c => true) ?? FindSwap(true, c => true));
			Assert.Equal(14f, GameSceneManager.GameConstraint);

			// Paused again, how to play opens in its place and closes.
			Pause();
			// How to play replaces the options popup instead of opening on top of it.
			Command("click " + Menu + "buttonHow");
			Command("wait 1");
			Assert.Null(Shown<OptionInGamePopup>());
			Command("click GameScreen/How2PlayPopup(Clone)/buttonClose");
			Command("wait 1");
			Assert.Null(Shown<HowToPlayPopup>());
		}
	}

	[Fact]
	public void QuittingFromThePauseMenuOffersToCarryOnOrLeave()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(6);
			Enter(9);
			Pause();
			Command("click " + Menu + "buttonQuit");
			Command("wait 1");

			// The quit offer is the fail-confirmation popup in its QuiteConfirmation use; the
			// options popup has closed, and the game stays stopped.
			FailConfirmationPopup offer = Shown<FailConfirmationPopup>();
			Assert.NotNull(offer);
			Assert.True(offer.gameObject.activeInHierarchy);
			Assert.Equal(FailConfirmationPopup.UseCaseType.QuiteConfirmation, offer.CurrentUsePopupType);
			Assert.Null(Shown<OptionInGamePopup>());
			Assert.False(GameSceneManager.IsRunning);

			// Declined, it leaves the level through the fail popup.
			Command("click Main/PopupManager_uGUI/canvas/FailConfirmationPopup(Clone)/closeButton");
			Command("wait 1");
			// One second after the close button, the fail summary is shown.
			Assert.NotNull(Shown<SummaryFailPopup>());
		}
	}

	[Fact]
	public void EachBoosterOfTheBarActsOnTheTileTappedNext()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(6);
			Enter(9);
			// The components come back in hierarchy order, which must be shuffle, destroy, remove
			// colour, then swap, matching Booster0 to Booster3.
			TALLANOR.ButtonBooster[] bar = GUIManager.inst.GetComponentsInChildren<TALLANOR.ButtonBooster>();
			Assert.Equal(new[] { BoosterTypeDef.ShuffleBoard, BoosterTypeDef.DestroyObject, BoosterTypeDef.RemoveColorCube, BoosterTypeDef.Swap_Cube },
				Array.ConvertAll(bar, b => b.BoosterType));

			// Boosters are used one at a time. While one is selected, every other is disabled;
			// after it has acted, all of them are enabled again.
			for (int i = 0; i < bar.Length; i++)
			{
				string before = Layout();
				Command("click " + Bar + "Booster" + i);
				for (int j = 0; j < bar.Length; j++)
				{
					Assert.Equal(i == j ? BoosterState.Selected : BoosterState.Disable, bar[j].CurrentState);
				}
				// The board takes the tap once it waits for the player again.
				Command("wait 0.5");
				// The swap takes a second tile, of another cube.
				Vector2[] tiles = bar[i].BoosterType == BoosterTypeDef.Swap_Cube ? FindSwap(false, c => true) ?? FindSwap(true, c => true) : new[] { new Vector2(i + 1, 3) };
				// Every other booster takes one tile on row 3, one column further right each
				// round: (1, 3), (2, 3), then (3, 3).
				foreach (Vector2 tile in tiles)
				{
					Tap(tile);
				}
				// Three seconds and Settle let the booster and any cascade finish before the
				// layouts are compared.
				Host.Run(3f);
				Settle();

				Assert.NotEqual(before, Layout());
				Assert.All(bar, b => Assert.Equal(BoosterState.Enable, b.CurrentState));
			}
			// Four booster uses spend no moves, so level 9 still has its 15.
			Assert.Equal(15f, GameSceneManager.GameConstraint);
		}
	}

	/// <summary>The cubes shown that no tile holds, as one put on a tile over another leaves the other.</summary>
	static int CubesOffTheTiles()
	{
		// Collects the scene object of every layer's cube on every tile; the pooled cubes are then
		// checked against this set.
		HashSet<Transform> held = new HashSet<Transform>();
		foreach (List<GenericBoardTileData> row in Board.GetCurrentBoardData().TileList)
		{
			foreach (GenericBoardTileData tile in row)
			{
				foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
				{
					GenericCube cube = tile.GetCubeData(layer);
					if (cube != null)
					{
						held.Add(cube.SceneObject);
					}
				}
			}
		}
		// Only direct children of CubePool are counted, and only active ones, so spares waiting in
		// the pool are left out.
		return CubeManager.inst.transform.Find("CubePool").Cast<Transform>().Count(cube => cube.gameObject.activeSelf && !held.Contains(cube));
	}

	[Theory]
	[InlineData(3)]
	[InlineData(7)]
	public void AShuffleEndsAndPutsNoCubeOnACagedCubeOrABlocker(int level)
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 3's board has two caged cubes, level 7's six blockers.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(level - 1);
			Enter(level);
			// The count must be zero before the shuffle, so any stray cube found afterwards comes
			// from the shuffle itself.
			Assert.Equal(0, CubesOffTheTiles());
			Command("click " + Bar + "Booster0");
			Command("wait 0.5");
			// The shuffle is applied by tapping tile (0, 0) once the board waits for input.
			Tap(new Vector2(0, 0));
			Host.Run(3f);
			Settle();

			// The game must have left ResolveBooster and cleared the active booster, which shows
			// the shuffle has ended.
			Assert.NotEqual(Match3Flow.GameState.ResolveBooster, Board.GetCurrentGameState());
			Assert.Null(BoosterManager.inst.CurrentActiveIngameBooster);
			Assert.Equal(0, CubesOffTheTiles());
		}
	}

	[Fact]
	public void ABoosterTappedAfterAPlainTapOnACubeActsOnTheTileTappedNext()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 7 limits a drag's tiles, and the tap picks the cube up and lets it go.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(6);
			Enter(7);
			Tap(new Vector2(1, 1));
			Command("wait 1");
			Command("click " + Bar + "Booster1");
			// The destroy booster becomes active even though a cube was tapped just before.
			Assert.Equal(BoosterTypeDef.DestroyObject, BoosterManager.inst.CurrentActiveIngameBooster.BoosterType);

			string before = Layout();
			Command("wait 0.5");
			// The booster then acts on (0, 3), the next tile tapped, and the layout must change.
			Tap(new Vector2(0, 3));
			Host.Run(3f);
			Settle();
			Assert.NotEqual(before, Layout());
		}
	}

	[Fact]
	public void TheInfoButtonOfASelectedBoosterShowsItsTutorial()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(2);
			Enter(9);
			Command("click " + Bar + "Booster2");
			// With this progress, clicking Booster2 leaves no booster active.
			Assert.Null(BoosterManager.inst.CurrentActiveIngameBooster);

			Command("click " + Bar + "Booster1");
			// The info button of the selected booster opens the tutorial; a tap at screen point
			// (320, 480) closes it, and the destroy booster stays active.
			Command("click " + Bar + "Booster1/Anim/ButtonInfo");
			Assert.True(TutorialManager.inst.IsOn());
			Command("tap 320 480");
			Assert.False(TutorialManager.inst.IsOn());
			Assert.Equal(BoosterTypeDef.DestroyObject, BoosterManager.inst.CurrentActiveIngameBooster.BoosterType);
		}
	}
}
