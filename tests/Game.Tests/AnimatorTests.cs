/*
 * Boots the game in a fresh TestGame for each test and checks that game code waiting on Animator
 * controllers moves on once those animators reach their states: a booster chest's popup, a folding
 * popup, a map fly-in, the level-end banner, a cube's main state and a furnace's gauge. Time is
 * advanced with Host.Run and Host.Step. The UI is driven through Start.Commands.Run, whose "click"
 * takes a slash-separated scene path. PlayTheFirstLevelFromTheBrief puts two of the tests on the
 * game screen first. PathOf builds click paths from a Transform, and Wait turns the end of a
 * coroutine into a callback.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The host's Animator controllers (start/Animators.cs), through the game code that waits on them.
/// </summary>
public class AnimatorTests
{
	/// <summary>
	/// Clicks level 1 on the map, gives the brief popup a second, presses Play and gives the scene
	/// change two seconds; the last assertion fails the calling test if GameScreen has not loaded
	/// by then.
	/// </summary>
	static void PlayTheFirstLevelFromTheBrief()
	{
		Assert.True(Start.Commands.Run("click Map/Chapter1/Level1"));
		Host.Run(1f);
		Assert.True(Start.Commands.Run("click LevelSelect1/BriefPopup(Clone)/buttonPlay"));
		Host.Run(2f);
		Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);
	}

	[Fact]
	public void PassingTheLevelBeforeAChestOpensItAndSpawnsItsPopup()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Level 2 just passed: the map walks the marker to level 3, whose chest opens.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(2);
			UserItemHandler.GetInstance().Controller.IsJustPassLevel = true;
			// The scene is loaded only after both unlocks and the just-passed flag are set, so the
			// map loads with them already in place.
			SceneManager.inst.LoadScene("LevelSelect");
			// The chest popup is spawned once the chest's animator reaches PopupSpawn.
			for (int i = 0; i < 300 && PopupManager_uGUI.inst.GetPopup("BoosterChestPopup") == null; i++)
			{
				// Advances one frame at a time, for at most 300 frames, so the checks below run on
				// the first frame the popup exists; if it never appears, they fail.
				Host.Step();
			}
			Animator chest = GameObject.Find("Map/Chapter1/Level3/BoosterChestPrefab(Clone)/Anim").GetComponent<Animator>();
			Assert.True(PopupManager_uGUI.inst.IsPopupActive("BoosterChestPopup"));
			// Layer 0 is the base layer; the chest must still be in PopupSpawn on the frame the
			// popup was found.
			Assert.True(chest.GetCurrentAnimatorStateInfo(0).IsName("PopupSpawn"));
		}
	}

	[Fact]
	public void AFoldingPopupStaysUntilAnsweredAndGoesOnceFolded()
	{
		using (TestGame game = TestGame.Boot())
		{
			// Spawned directly with no map click, then given two seconds to show.
			PopupInSceneManager.inst.SpawnPopup(PopupType.RateUsPopup, string.Empty);
			Host.Run(2f);
			Assert.NotNull(Object.FindObjectOfType<RateUsPopup>());

			Assert.True(Start.Commands.Run("click LevelSelect1/RateUsPopup(Clone)/ButtonLater"));
			// Half a second after Later the popup must be gone, and the in-scene manager must
			// report itself clean.
			Host.Run(0.5f);
			Assert.Null(Object.FindObjectOfType<RateUsPopup>());
			Assert.True(PopupInSceneManager.inst.IsClean());
		}
	}

	[Fact]
	public void AMapPortalsFlyInEndsWhenItLands()
	{
		using (TestGame game = TestGame.Boot())
		{
			LevelSelect map = Object.FindObjectOfType<LevelSelect>();
			bool landed = false;
			// Wait runs the fly-in coroutine to its end before setting landed; starting it on the
			// map runs it under the host's frames.
			map.StartCoroutine(Wait(map.ButtonGoBack.PlayFlyInAnimation(), () => landed = true));
			Host.Run(0.5f);
			// The fly-in ends between 0.5 and 1.1 seconds after it starts: it has not landed at
			// 0.5, and it has landed after a further 0.6.
			Assert.False(landed);
			Host.Run(0.6f);
			Assert.True(landed);
		}
	}

	[Fact]
	public void TheLevelEndBannerGoesAfterItsLastStageAndTheWinSummaryFollows()
	{
		using (TestGame game = TestGame.Boot())
		{
			PlayTheFirstLevelFromTheBrief();

			// The win debrief is spawned directly once the game screen is up; half a second later
			// both the banner and the summary exist.
			PopupInSceneManager.inst.SpawnPopup(PopupType.DebriefPopup, "Win");
			Host.Run(0.5f);
			Assert.NotNull(Object.FindObjectOfType<SummaryWinPopup>());
			Assert.NotNull(Object.FindObjectOfType<LevelCompletePopup>());
			// By two seconds in total the banner has gone, while the summary stays.
			Host.Run(1.5f);
			Assert.Null(Object.FindObjectOfType<LevelCompletePopup>());
			Assert.NotNull(Object.FindObjectOfType<SummaryWinPopup>());
		}
	}

	[Fact]
	public void ACubeTakesAMainStateOnlyWhenItsAnimatorCanGoThere()
	{
		using (TestGame game = TestGame.Boot())
		{
			PlayTheFirstLevelFromTheBrief();
			GameScenes.Utils.Board.BoardManager board = GameScenes.GameSceneManager.boardManager;
			// The cube checked is the one on the mid layer of board cell [0, 0].
			GameScenes.Data.GameObject.Cubes.GenericCube cube = board.GetGameBoard()[0, 0].UserData.GetCubeData(TileLayer.Mid);
			Assert.True(cube.IsInIdleState());

			// From idle a cube cannot be picked up (it is selected first): nothing changes.
			cube.SetGameobjectMainState(ObjectState.Pick, board);
			Host.Run(0.1f);
			// The refused Pick leaves MainState at ActiveIdle rather than setting it to Pick.
			Assert.Equal(ObjectState.ActiveIdle, cube.MainState);
			Assert.True(cube.IsInIdleState());

			// Dropped, it plays its drop and reset, then rests idle again.
			cube.SetGameobjectMainState(ObjectState.Drop, board);
			Host.Run(0.1f);
			Assert.Equal(ObjectState.Drop, cube.MainState);
			Assert.False(cube.IsInIdleState());
			Host.Run(0.5f);
			// About 0.6 seconds after the drop, the cube is back in its idle state.
			Assert.True(cube.IsInIdleState());
		}
	}

	[Fact]
	public void TheFurnaceFillsItsGaugeOnlyOnceItsMeltIsUnderWay()
	{
		using (TestGame game = TestGame.Boot())
		{
			GizmoMeltingPopup furnace = (GizmoMeltingPopup)PopupManager_uGUI.inst.SpawnPopup("GizmoMeltingPopup");
			furnace.SetGoldProgressLevel(0f, 2f);
			Host.Run(1f);
			// With no melt started, the stack stays at 0 for a full second after the levels are
			// set.
			Assert.Equal(0, furnace.GetCurrentGoldStackSize());

			// The melt button is clicked through the full scene path that PathOf builds from the
			// spawned popup.
			Assert.True(Start.Commands.Run("click " + PathOf(furnace.transform.Find("RootContainer/meltButton"))));
			Host.Run(2f);
			int halfway = furnace.GetCurrentGoldStackSize();
			Host.Run(3f);
			// Sampled 2 seconds after the click, the stack is below 2; by 5 seconds it is exactly
			// 2, so the gauge fills over time and not at once.
			Assert.True(halfway < 2);
			Assert.Equal(2, furnace.GetCurrentGoldStackSize());
		}
	}

	static string PathOf(Transform t)
	{
		// Recurses up to the root and joins the names with slashes, root first; a root R with
		// child A and grandchild B gives "R/A/B".
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static IEnumerator Wait(IEnumerator routine, System.Action done)
	{
		// Yielding the inner IEnumerator runs it as a nested coroutine, so done is called only
		// after that coroutine has run to its end.
		yield return routine;
		done();
	}
}
