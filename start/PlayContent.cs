// The host's content for the game screen and the popups of a level: the values of scene objects and prefabs that a blank cannot give.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GameScenes;
using GameScenes.Utils.Board;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Start
{
	public static class PlayContent
	{
		public static void Register()
		{
			// The goals stay on the intro's paper for a while; the last icon to land ends it sooner.
			PrefabTable.Content[PopupType.IntroFlyerPopup] = go => go.GetComponent<IntroFlyerPopup>().DelayPopupDestroy = 3f;
			// The win popup's reward sequence: the rewards just earned are shown, then the buttons.
			PrefabTable.Content[PopupType.WinPopup] = go => go.GetComponent<PlayMakerFSM>()
				.AddState("Idle")
				.AddState("RewardSequence", new SendMessage("PlayMakerSetReadyToShowButton"))
				.AddTransition("Idle", "StartRewardSequence", "RewardSequence")
				.SetStartState("Idle");
			// The snack offer after a lost level: one button per snack, mini, regular and big, as
			// the popup indexes them.
			PrefabTable.Content["UseSnackPopup"] = go => go.GetComponent<UseSnackPopup>().buttons = new[] { "MiniSnack", "Snack", "BigSnack" }
				.Select(name => Host.Placeholder(name, go.transform.Find("RootContainer/Choices"), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>())
				.ToArray();
			PrefabTable.Content[PopupType.OptionPopup] = PauseMenu;
			// The out-of-moves, quit and emergency battery offers: a one-item choice shows no second item
			// and no title; a bought item's flyer carries the receiver of its clips' events; the quit
			// offer's next-goal message has three stars earned on the left, three still to earn on the
			// right, as ShowNextGoalMessage indexes them.
			PrefabTable.Content["FailConfirmationPopup"] = go =>
			{
				FailConfirmationPopup popup = go.GetComponent<FailConfirmationPopup>();
				ChoiceButtonBehaviour oneItem = Host.Prefab("OneGizmoButtonPrefab", typeof(UnityEngine.UI.Button), typeof(ChoiceButtonBehaviour)).GetComponent<ChoiceButtonBehaviour>();
				foreach (string part in new[] { "Item2", "TitleText" })
				{
					Object.DestroyImmediate(oneItem.transform.Find(part).gameObject);
					PrefabTable.SetField(oneItem, part, null);
				}
				PrefabTable.SetField(popup, "OneGizmoButtonPrefab", oneItem.transform);
				PrefabTable.SetField(popup, "ItemFlyerPrefab", Host.Prefab("ItemFlyerPrefab", typeof(RectTransform), typeof(AnimationHelper_ItemFlyer)).transform);
				foreach (string group in new[] { "LeftGfxGrp", "RightGfxGrp" })
				{
					for (int i = 1; i <= 3; i++)
					{
						Host.Placeholder("Star" + i, go.transform.Find(group));
					}
				}
			};
		}

		/// <summary>
		/// The game screen's "OptionPopup", the pause menu: the side bar (music and sound, switches of
		/// their settings, how to play, quit) over the close button. No class holds "LanguagePopup", so
		/// the prefab has no language button. The map's OptionPopup needs nothing here.
		/// </summary>
		static void PauseMenu(GameObject popup)
		{
			OptionInGamePopup menu = popup.GetComponent<OptionInGamePopup>();
			if (menu == null)
			{
				return;
			}
			menu.buttonMusic = SceneTable.Switch(menu.buttonMusic, GameSettingSwtichType.Music);
			menu.buttonSound = SceneTable.Switch(menu.buttonSound, GameSettingSwtichType.Sound);
			Object.DestroyImmediate(menu.buttonLanguage.gameObject);
			menu.buttonLanguage = null;
			menu.sideBarBtns = new List<TALLANOR.Button2D> { menu.buttonMusic, menu.buttonSound, menu.buttonHow, menu.buttonQuit };
		}

		/// <summary>The values of the game screen's objects that a blank cannot give.</summary>
		public static void GameScreen(GameObject root)
		{
			// One background per name the level data uses, as the level's backgroundName picks it.
			GameSceneManager scene = root.GetComponent<GameSceneManager>();
			scene.BackgroundPrefabs = LevelDataManager.levelDataPack.Select(level => level.backgroundName).Distinct()
				.Select(name => Host.Prefab(name, typeof(ExpandBG)).transform).ToArray();

			// The tutorials' guides, one per picture (SpriteType) and per named guide (Prefab/Name)
			// of the tutorial data.
			XDocument tutorials = XDocument.Parse(FileManager.LoadAppFile("TutorialData.xml"));
			root.transform.Find("TutorialManager").GetComponent<TutorialManager>().tutorialPrefabs = tutorials.Descendants("SpriteType")
				.Concat(tutorials.Descendants("Prefab").Elements("Name")).Select(e => e.Value.Trim()).Distinct()
				.Select(name => Host.Prefab(name, typeof(Animator)).transform).ToArray();

			HUD(root.transform.Find("GUIManager").GetComponent<GUIManager>());
			Board(root.transform.Find("GameScreenElements").GetComponent<BoardManager>());
		}

		// The HUD: the goal panels' places for one to four goals, the item bar's slots (the stick,
		// then as many consumables as the level rewards can unlock, and at the end the extra slot of an
		// item bought in the out-of-moves offer), the item description bar.
		static void HUD(GUIManager gui)
		{
			PrefabTable.SetField(gui, "Objective1Pos", new[] { new Vector2(0f, -34f) });
			PrefabTable.SetField(gui, "Objective2Pos", new[] { new Vector2(-38f, -34f), new Vector2(38f, -34f) });
			PrefabTable.SetField(gui, "Objective3Pos", new[] { new Vector2(-76f, -34f), new Vector2(0f, -34f), new Vector2(76f, -34f) });
			PrefabTable.SetField(gui, "Objective4Pos", new[] { new Vector2(-114f, -34f), new Vector2(-38f, -34f), new Vector2(38f, -34f), new Vector2(114f, -34f) });

			Host.Placeholder("Anim", gui.stuffDescription, typeof(Animation));

			// The booster bar above the board: four TALLANOR.ButtonBooster (the level's boosters, as
			// setupBoosterIcon deals them), each with its info button at the top right, "Anim/ButtonInfo".
			Transform boosterGroup = gui.transform.Find("TopGUI/Anim/BoosterGrp");
			for (int i = 0; i < 4; i++)
			{
				TALLANOR.ButtonBooster button = HudButton<TALLANOR.ButtonBooster>("Booster" + i, boosterGroup, new Vector3(-150f + 100f * i, -180f, 0f), 90f);
				Object.DestroyImmediate(button.ButtonTutorial.gameObject);
				button.ButtonTutorial = HudButton<TALLANOR.Button2D>("ButtonInfo", button.transform.Find("Anim"), new Vector3(35f, 35f, 0f), 30f);
			}

			Transform itemGroup = gui.transform.Find("BottomGUI/Anim/ItemGrp");
			for (int i = 0; i < 4; i++)
			{
				Host.Placeholder("Anim", HudButton<TALLANOR.Button2D>("Slot" + i, itemGroup, new Vector3(-150f + 100f * i, 60f, 0f), 90f).transform);
			}
			Host.Placeholder("Anim", HudButton<TALLANOR.Button2D>("ExtraSlotHolder", itemGroup.parent, new Vector3(250f, 60f, 0f), 90f).transform);
		}

		// A button of the HUD at that place, with a square collider of that size.
		static T HudButton<T>(string name, Transform parent, Vector3 position, float size) where T : Component
		{
			GameObject button = Host.Placeholder(name, parent, typeof(T), typeof(BoxCollider2D));
			button.transform.localPosition = position;
			button.GetComponent<BoxCollider2D>().size = new Vector2(size, size);
			return button.GetComponent<T>();
		}

		// The board's prefabs: the tiles (normal, objective, mask), the portals (in, out), the
		// path line, the hint finger; the bosses; the cubes.
		static void Board(BoardManager board)
		{
			// A tile's art is 128 pixels wide, drawn at 0.625 (a tile's 80 units); the board hit
			// tests a touch against the tile's collider.
			board.TilePrefab = new[]
			{
				Tile(Host.Prefab("Tile", typeof(SpriteRenderer), typeof(BorderTileRender), typeof(BoxCollider))),
				Tile(Host.Prefab("ObjectiveTile", typeof(SpriteRenderer), typeof(BorderTileRender), typeof(BoxCollider))),
				Host.Prefab("TileMask", typeof(SpriteRenderer)).transform,
			};
			board.PortalPrefab = new[]
			{
				Host.Prefab("PortalIn", typeof(SpriteRenderer)).transform,
				Host.Prefab("PortalOut", typeof(SpriteRenderer)).transform,
			};
			board.LinePrefab = Host.Prefab("Line", typeof(SpriteRenderer)).transform;
			board.LineAnchorPrefab = Host.Prefab("LineAnchor", typeof(SpriteRenderer)).transform;
			board.ConsequencePrefab = Host.Prefab("Consequence", typeof(SpriteRenderer)).transform;
			board.FingerIndicator = Host.Prefab("FingerIndicator", typeof(Animator)).transform;

			// One boss per boss level: it attacks every third turn, dropping a blocker on the board.
			board.GetComponent<BossManager>().BossPrefabs = LevelDataManager.levelDataPack
				.Where(level => ((TALRORALevelData)level).objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
				.Select(level => Boss(level.id)).ToArray();

			CubeManager cubes = board.transform.Find("3_Cubes").GetComponent<CubeManager>();
			// A plain cube carries its tween driver and no minion or beacon script, however the board asks.
			cubes.defaultCubePrefab = Host.Prefab("Cube", typeof(SpriteRenderer), typeof(Animator), typeof(Transition)).transform;
			// The cubes whose scripts the board asks for: the eater minion, and the beacons, each lit
			// by the cube of its own colour.
			CubeType[] beaconColours = { CubeType.Ruby, CubeType.Emerald, CubeType.Sapphire, CubeType.Star, CubeType.Amethyst, CubeType.Heart, CubeType.Topaz };
			cubes.cubePrefabs = beaconColours.Select((colour, i) => Beacon(CubeType.BeaconRed + i, colour))
				.Concat(new[] { Host.Prefab(CubeType.CreepingBlocker.ToString(), typeof(SpriteRenderer), typeof(Animator), typeof(EaterShadowMinionBehaviour)).transform })
				.ToArray();
		}

		static Transform Beacon(CubeType type, CubeType colour)
		{
			BeaconBehaviour beacon = Host.Prefab(type.ToString(), typeof(SpriteRenderer), typeof(BeaconBehaviour)).GetComponent<BeaconBehaviour>();
			beacon.CubeTypeToMatch = colour;
			return beacon.transform;
		}

		static Transform Boss(int levelId)
		{
			BossBhv boss = Host.Prefab("Boss" + levelId, typeof(BossBhv)).GetComponent<BossBhv>();
			boss.LevelId = levelId;
			boss.BossScale = 1f;
			boss.AttackFrequency = 3;
			boss.Obstacles = new[] { CubeType.StandardBlocker1 };
			return boss.transform;
		}

		static Transform Tile(GameObject tile)
		{
			tile.GetComponent<BoxCollider>().size = new Vector3(128f, 128f, 1f);
			return tile.transform;
		}
	}
}
