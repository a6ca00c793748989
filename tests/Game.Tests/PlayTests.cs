using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using Xunit;
using static TestBoard;

/// <summary>
/// A level on the game screen, from the brief's Play to its end, driven as a player would: drags of
/// a cube from one tile to the next in screen pixels, taps, and the end popups' buttons.
/// </summary>
public class PlayTests
{
	/// <summary>
	/// Two neighbouring tiles whose cubes, swapped, make a line of three or more (or, with
	/// match false, make none); null when the board has no such pair. Lines of the level's goal
	/// cubes still wanted come first.
	/// </summary>
	static Vector2[] FindSwap(bool match)
	{
		return match ? TestBoard.FindSwap(true, StillWanted) ?? TestBoard.FindSwap(true, cube => true) : TestBoard.FindSwap(false, cube => true);
	}

	static bool StillWanted(string cube)
	{
		TALRORALevelData level = GameSceneManager.inst.CurrentLevelData;
		for (int i = 0; i < level.targetType.Count && i < GameSceneManager.GameTarget.Count; i++)
		{
			if (level.targetType[i].ToString() == cube && GameSceneManager.GameTarget[i] < level.targetNumber[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Makes moves (matching or not) until the game stops, then lets the end run.</summary>
	static void PlayToTheEnd(bool match)
	{
		for (int i = 0; i < 40 && GameSceneManager.IsRunning; i++)
		{
			Drag(FindSwap(match) ?? FindSwap(!match));
		}
		Assert.False(GameSceneManager.IsRunning);
		Host.Run(8f);
	}

	const string Offer = "Main/PopupManager_uGUI/canvas/FailConfirmationPopup(Clone)/";

	/// <summary>What the game logs while the action runs.</summary>
	static string Logged(Action action)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	static string HudText(string path)
	{
		return GUIManager.inst.transform.Find("TopGUI/Anim/" + path).GetComponent<TextCtrl>().Text;
	}

	[Fact]
	public void FirstPlayFromTheBriefGuidesTheFirstMove()
	{
		using (TestGame game = TestGame.Boot())
		{
			Command("wait 3");
			Command("click Map/Chapter1/Level1");
			Command("wait 3");
			Command("click LevelSelect1/BriefPopup(Clone)/buttonPlay");
			Command("wait 8");

			Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);
			Assert.Null(Shown<IntroFlyerPopup>());
			Assert.True(TutorialManager.inst.IsOn());
			Assert.Equal("15", HudText("RightPanel/MoveDisplay/Anim/Text"));

			// A tap closes the welcome picture; the hand shows the move from tile (3, 2) down to (3, 3).
			Command("tap 320 480");
			Assert.NotNull(TutorialManager.inst.transform.Find("Hand"));
			// The cube it moves lines up with the two left of (3, 3).
			List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
			Assert.Equal(CubeAt(tiles, 3, 2), CubeAt(tiles, 1, 3));
			Assert.Equal(CubeAt(tiles, 3, 2), CubeAt(tiles, 2, 3));
			Drag(new Vector2(3, 2), new Vector2(3, 3));
			Assert.Equal(14f, GameSceneManager.GameConstraint);
			Assert.True(GameSceneManager.Score > 0);

			Command("tap 320 480");
			Assert.False(TutorialManager.inst.IsOn());
			Assert.True(GameSceneManager.IsRunning);
			Assert.Equal(GameSceneState.Play, GameSceneManager.inst.GameSceneCurrentState);
		}
	}

	[Fact]
	public void ADragThatLinesUpThreeScoresAndSpendsAMove()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(9);
			Vector2[] swap = FindSwap(true);
			Drag(swap[0], swap[1]);

			Assert.True(GameSceneManager.Score > 0);
			Assert.Equal(14f, GameSceneManager.GameConstraint);
			Command("wait 0.1");
			Assert.Equal("14", HudText("RightPanel/MoveDisplay/Anim/Text"));
			Assert.Equal(GameSceneManager.Score.ToString("N0", Localization.ci), HudText("RightPanel/ScoreDisplay/ScoreText"));
		}
	}

	[Fact]
	public void ADragThatMatchesNothingStillSpendsAMove()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(9);
			Vector2[] swap = FindSwap(false);
			List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
			string picked = CubeAt(tiles, (int)swap[0].x, (int)swap[0].y);
			Drag(swap[0], swap[1]);

			Assert.Equal(0, GameSceneManager.Score);
			Assert.Equal(14f, GameSceneManager.GameConstraint);
			Assert.Equal(picked, CubeAt(tiles, (int)swap[1].x, (int)swap[1].y));
		}
	}

	[Fact]
	public void GoalCubesCountDownOnTheHud()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(2);
			Assert.Equal("10", HudText("MidPanel/ObjectiveDisplay/Objective1/Anim/Text"));
			Assert.Equal("10", HudText("MidPanel/ObjectiveDisplay/Objective2/Anim/Text"));
			for (int i = 0; i < 10 && GameSceneManager.GameTarget[0] + GameSceneManager.GameTarget[1] == 0; i++)
			{
				Vector2[] swap = FindSwap(true);
				Drag(swap);
			}

			// The HUD counts a cube when it has flown to the goal panel.
			Command("wait 2");
			Assert.True(GameSceneManager.GameTarget[0] + GameSceneManager.GameTarget[1] > 0);
			for (int i = 0; i < 2; i++)
			{
				int left = Math.Max(0, 10 - GameSceneManager.GameTarget[i]);
				Assert.Equal(left.ToString(), HudText("MidPanel/ObjectiveDisplay/Objective" + (i + 1) + "/Anim/Text"));
			}
		}
	}

	[Fact]
	public void MudLevelsCountTheirMudUntilItIsCleared()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(3);
			Command("wait 1");

			Assert.Equal(9, GameSceneManager.JellyCount);
			Assert.Equal("9", HudText("MidPanel/ObjectiveDisplay/Objective1/Anim/Text"));
			Assert.True(GameSceneManager.IsRunning);
			Assert.Equal(GameSceneState.Play, GameSceneManager.inst.GameSceneCurrentState);
		}
	}

	[Fact]
	public void TheClockOfATimedLevelRunsOnlyWhileTheBoardMoves()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(4);
			Command("wait 3");
			Assert.Equal(60f, GameSceneManager.GameConstraint);

			Vector2[] swap = FindSwap(true);
			Drag(swap[0], swap[1]);
			float left = GameSceneManager.GameConstraint;
			Assert.True(left < 60f);
			Command("wait 3");
			Assert.Equal(left, GameSceneManager.GameConstraint);
		}
	}

	[Fact]
	public void ADragThatLeavesTheBoardThrowsNothingAndPlayGoesOn()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 5 limits a drag's reach to an area around the cube picked up.
			Enter(5);
			Vector2 corner = TestBoard.Screen(new Vector2(6, 6));
			string log = Logged(() =>
			{
				DragOnScreen(corner, corner + new Vector2(100, 0));
				DragOnScreen(corner, corner - new Vector2(0, 100));
			});
			Assert.DoesNotContain("Exception", log);
			Drag(new Vector2(1, 1), new Vector2(1, 2));
			Assert.Equal(24f, GameSceneManager.GameConstraint);
		}
	}

	/// <summary>
	/// A drag given by its two ends, as the README shows it, on a level that limits a drag's area and one
	/// that limits its tiles; held on, the swipe carries the cube on to (1, 3). Level 5 leaves its limit out,
	/// as older level files do, and gets the area's default of two tiles.
	/// </summary>
	[Theory]
	[InlineData(5)]
	[InlineData(7)]
	public void ATwoPointDragBetweenNeighboursSpendsAMove(int level)
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(level);
			Assert.Equal(2, Board.GetCurrentMoveLimitation());
			Drag(new Vector2(1, 1), new Vector2(1, 2));
			Assert.Equal(24f, GameSceneManager.GameConstraint);
		}
	}

	[Fact]
	public void ATimeBombCountsDownWithTheMovesAndGoesOffAtZero()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 10 counts moves, so the bomb is all that can lose it early.
			Enter(10);
			Dictionary<GenericCube, int> bombs = CubeManager.inst.timeBombList;
			Assert.Equal(10, Assert.Single(bombs).Value);
			Drag(FindSwap(false));
			Assert.Equal(9, Assert.Single(bombs).Value);

			for (int i = 0; i < 9; i++)
			{
				Assert.True(GameSceneManager.IsRunning);
				Drag(FindSwap(false));
			}
			Host.Run(5f);

			// Moves are left: the bomb has lost the level.
			Assert.True(GameSceneManager.GameConstraint > 0f);
			Assert.Equal(0, Assert.Single(bombs).Value);
			Assert.False(GameSceneManager.IsRunning);
			Assert.NotNull(Shown<FailConfirmationPopup>());
		}
	}

	[Fact]
	public void WinningTheFurthestLevelSavesItsStarsGivesItsRewardAndUnlocksTheNextNode()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressController progress = UserProgressHandler.GetInstance().Controller;
			progress.UnlockNextLevel(1);
			Enter(2);
			// The board is random: enough moves that the goal is always reached.
			Board.GameConstraint = 35;
			PlayToTheEnd(true);

			Assert.Equal(GameSceneState.Win, GameSceneManager.inst.GameSceneCurrentState);
			Assert.NotNull(Shown<SummaryWinPopup>());
			int stars = CollectiveManager.GetLevelStar(2);
			Assert.InRange(stars, 1, 3);
			Assert.Equal(GameSceneManager.Score, progress.GetLevelHighScore(2));
			Assert.Equal(3, progress.GetLastUnlockedNodeId(false));
			Assert.Equal(3, new UserProgressController().GetLastUnlockedNodeId(false));

			// The one-star reward is new to the player: it is given, and shown once the stars are in.
			Assert.Contains(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item.Id == "StonePowder");
			StuffDescriptionPopup shown = Shown<StuffDescriptionPopup>();
			Assert.NotNull(shown);
			Assert.True(shown.gameObject.activeInHierarchy);
			Assert.True(UserItemHandler.GetInstance().Controller.IsJustPassLevel);
		}
	}

	[Fact]
	public void NextOnTheWinPopupGoesBackToTheMap()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 9 gives no reward, so nothing else is shown over the win popup.
			Enter(9);
			PlayToTheEnd(true);
			Assert.NotNull(Shown<SummaryWinPopup>());

			Command("click GameScreen/WinPopup(Clone)/buttonNext");
			Command("wait 3");

			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
			Assert.True(Shown<GameSceneManager>() == null);
		}
	}

	[Fact]
	public void RunningOutOfMovesOffersMoreThenShowsTheFailPopup()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(9);
			PlayToTheEnd(false);

			Assert.False(GameSceneManager.IsRunning);
			FailConfirmationPopup offer = Shown<FailConfirmationPopup>();
			Assert.NotNull(offer);
			Assert.True(offer.gameObject.activeInHierarchy);
			Assert.Null(Shown<SummaryFailPopup>());

			// Declining opens the fail popup once, as the log shows.
			string log = Logged(() =>
			{
				Command("click " + Offer + "closeButton");
				Command("wait 1");
			});
			Assert.Single(Regex.Matches(log, "Spwan Popup " + PopupType.FailPopup));
			Assert.NotNull(Shown<SummaryFailPopup>());
			Assert.Equal(1, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
			Assert.Equal(0, CollectiveManager.GetLevelStar(9));
		}
	}

	[Fact]
	public void AnOfferWithoutTheGoldOpensTheGoldShopAndWithItAddsTheMovesAndTheItem()
	{
		using (TestGame game = TestGame.Boot())
		{
			Enter(9);
			PlayToTheEnd(false);
			FailConfirmationPopup offer = Shown<FailConfirmationPopup>();
			ChoiceButtonBehaviour choice = offer.transform.Find("ChoiceSpawner").GetChild(0).GetComponent<ChoiceButtonBehaviour>();

			// Short of gold: the gold shop opens, and closing it unpaid brings the offer back.
			Command("click " + Offer + "ChoiceSpawner/" + choice.name);
			Command("wait 1");
			Assert.False(offer.gameObject.activeInHierarchy);
			Assert.NotNull(Shown<BuyGoldPopup>());
			Command("click GameScreen/BuyGoldPopup(Clone)/buttonClose");
			Command("wait 2");
			Assert.True(offer.gameObject.activeInHierarchy);
			Assert.Equal(0f, GameSceneManager.GameConstraint);

			// With the gold: the price is spent, the moves and the item are added, play goes on.
			PPLSDK.GoldStore.GiveGold(choice.PackagePrice + 1);
			Command("click " + Offer + "ChoiceSpawner/" + choice.name);
			Command("wait 3");
			Assert.Equal(1, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(3f, GameSceneManager.GameConstraint);
			Assert.Contains(InventoryManager.Instance.PlayerInventory.ConsumableItems(), item => item.Id == choice.Item2Name);
			Assert.Null(Shown<SummaryFailPopup>());
			Drag(FindSwap(false) ?? FindSwap(true));
			Assert.Equal(2f, GameSceneManager.GameConstraint);
		}
	}

	[Fact]
	public void ARetryAfterALossPlaysToItsEndTwiceInARow()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			Enter(2);
			for (int retry = 0; retry < 2; retry++)
			{
				PlayToTheEnd(false);
				Command("click " + Offer + "closeButton");
				Command("wait 1");
				Command("click GameScreen/FailPopup(Clone)/buttonRetry");
				Command("wait 2");
				Command("click GameScreen/BriefPopup(Clone)/buttonPlay");
				Command("wait 8");
				Assert.True(GameSceneManager.IsRunning);
				Assert.Equal(20f, GameSceneManager.GameConstraint);
			}
			PlayToTheEnd(false);
			Assert.Equal(0f, GameSceneManager.GameConstraint);
			Assert.True(Shown<FailConfirmationPopup>().gameObject.activeInHierarchy);
		}
	}

	[Fact]
	public void ButtonsThatTheSequenceShowsAtLevelTwoAreThereAndAnswer()
	{
		using (TestGame game = TestGame.Boot())
		{
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			game.Restart();
			Command("wait 3");
			Command("click Map/Chapter1/Level2");
			Command("wait 3");
			Command("click LevelSelect1/BriefPopup(Clone)/buttonClose");
			Command("wait 2");
			Assert.Null(Shown<BriefPopup>());

			Command("click Map/Chapter1/Level2");
			Command("wait 3");
			Command("click LevelSelect1/BriefPopup(Clone)/buttonPlay");
			Command("wait 8");
			Command("key L");
			Command("wait 5");
			Command("click " + Offer + "closeButton");
			Command("wait 2");
			Command("click GameScreen/FailPopup(Clone)/buttonQuit");
			Command("wait 4");
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
		}
	}
}
