// The host's scene table: for each scene the root objects that the code looks up by name, the
// components on them whose classes are in the build, and the few values a blank cannot give.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Start
{
	public static class SceneTable
	{
		/// <summary>The scene the host loads first.</summary>
		public const string First = "SceneManager";

		public static void Register()
		{
			Animators.Register();
			MapContent.Register();
			PlayContent.Register();
			Host.Scenes[First] = BootScene;
			Host.Scenes["WelcomeScreen"] = WelcomeScreen;
			foreach (int world in Worlds())
			{
				int n = world;
				Host.Scenes["LevelSelect" + n] = () => LevelSelect(n);
			}
			Host.Scenes["GameScreen"] = GameScreen;
		}

		// The worlds of the level data's chapters.
		static IEnumerable<int> Worlds()
		{
			return LevelDataManager.adventureData.Select(chapter => chapter.WorldId).Distinct();
		}

		/// <summary>
		/// The boot scene: "Main" with Main and SceneManager, which keeps itself and everything under
		/// it across loads; the managers kept across loads and the main camera under it.
		/// </summary>
		static void BootScene()
		{
			GameObject main = Host.Placeholder("Main", null, typeof(global::Main), typeof(SceneManager));
			// The loading overlay that SceneManager shows during a load, with its tips: one prefab for
			// each loader tip of the texts.
			GameObject loader = Host.Prefab("JungleMiniLoader", typeof(JungleMiniLoader), typeof(LoadingTips));
			LocalizationResources texts = new LocalizationResources();
			List<Transform> tips = new List<Transform>();
			for (int i = 1; texts.IsFieldExist("LoaderTip" + i); i++)
			{
				GameObject tip = Host.Prefab("LoaderTip" + i, typeof(TextMesh));
				tip.GetComponent<TextMesh>().text = texts.GetTextByName("LoaderTip" + i);
				tips.Add(tip.transform);
			}
			loader.GetComponent<LoadingTips>().tipPrefabs = tips.ToArray();
			main.GetComponent<SceneManager>().miniLoaderPrefab = loader.GetComponent<JungleMiniLoader>();

			// Localization falls back to the first font of its list.
			Localization localization = Host.Placeholder("Localization", main.transform, typeof(Localization)).GetComponent<Localization>();
			localization.fontList = new[] { new Font { name = "Font" } };
			localization.fontSizeMultipliers = new[] { 1f };
			Host.Placeholder("FSMEventManager", main.transform, typeof(FSMEventManager));
			Host.Placeholder("SequenceManager", main.transform, typeof(SequenceManager));
			Host.Placeholder("BoosterManager", main.transform, typeof(BoosterManager));
			Host.Placeholder("InventoryManager", main.transform, typeof(InventoryManager));
			Host.Placeholder("AudioManager", main.transform, typeof(AudioManager));
			Host.Placeholder("SFXManager", main.transform, typeof(SFXManager));
			scenePopupPrefabs = PrefabTable.Prefabs<Transform>(PrefabTable.ScenePopups);
			sceneOwnPopupPrefabs = new Dictionary<string, Transform[]>();
			foreach (KeyValuePair<string, Dictionary<string, System.Type>> scene in PrefabTable.SceneOwnPopups)
			{
				sceneOwnPopupPrefabs[scene.Key] = PrefabTable.Prefabs<Transform>(scene.Value)
					.Concat(scenePopupPrefabs.Where(prefab => !scene.Value.ContainsKey(prefab.name))).ToArray();
			}
			PopupManager_uGUI canvasPopups = Host.Placeholder("PopupManager_uGUI", main.transform, typeof(PopupManager_uGUI)).GetComponent<PopupManager_uGUI>();
			PrefabTable.SetField(canvasPopups, "popupPrefabs", PrefabTable.Prefabs<RectTransform>(PrefabTable.CanvasPopups));

			// World units are screen pixels: the camera shows Screen.height units, looking along +z.
			GameObject cameraObject = Host.Placeholder("Main Camera", main.transform, typeof(Camera));
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.GetComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = Screen.height / 2f;
			camera.farClipPlane = 3000f;
			cameraObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -1000f);
		}

		// The scene popups' prefabs, made once at boot; and for a scene with its own prefabs, its list.
		static Transform[] scenePopupPrefabs;
		static Dictionary<string, Transform[]> sceneOwnPopupPrefabs;

		/// <summary>
		/// Each scene has its own PopupInSceneManager, a root made first, so that it updates before the
		/// scene's scripts: a popup spawned in a frame has started before the manager looks at it. The
		/// popups hang under the scene's root and go with it, and so do the manager's list and spawn record.
		/// </summary>
		static void ScenePopups(string scene)
		{
			Transform[] prefabs;
			Host.Placeholder("PopupInSceneManager", null, typeof(PopupInSceneManager)).GetComponent<PopupInSceneManager>().popupPrefabs =
				sceneOwnPopupPrefabs.TryGetValue(scene, out prefabs) ? prefabs : scenePopupPrefabs;
		}

		static void WelcomeScreen()
		{
			ScenePopups("WelcomeScreen");
			Host.Placeholder("WelcomeScreen");
		}

		/// <summary>
		/// A world's map: the scene root (the camera follows it) and the roots the map finds by name;
		/// "Map" is its own root so that it stays put while the camera scrolls.
		/// </summary>
		static void LevelSelect(int world)
		{
			ScenePopups("LevelSelect" + world);
			global::LevelSelect levelSelect = Host.Placeholder("LevelSelect" + world, null, typeof(global::LevelSelect)).GetComponent<global::LevelSelect>();
			// The map glides to a stop after a drag, and the marker walks between nodes in two seconds.
			levelSelect.MoveFriction = 0.5f;
			levelSelect.IndicatorMovingTime = 2f;
			// The option button folds out the side bar: sound, music and how to play (and debug in a
			// development build). Sound and music are switches of their settings.
			LevelSelectGUI gui = levelSelect.MapGUI;
			gui.BtnSound = Switch(gui.BtnSound, GameSettingSwtichType.Sound);
			gui.BtnMusic = Switch(gui.BtnMusic, GameSettingSwtichType.Music);
			gui.sideBarBtns = new List<TALLANOR.Button2D> { gui.BtnSound, gui.BtnMusic, gui.BtnHow };

			// The first world has no way back: its back portal stays shut.
			levelSelect.ButtonGoBack._disabled = world == 1;

			// The nodes of the world's chapters, "Map/Chapter<j>/Level<id>", in play order up the map;
			// below them, the gate that ends the world before, where the player comes in.
			GameObject map = Host.Placeholder("Map");
			float y = 100f;
			ChapterData lastBefore = LevelDataManager.adventureData.LastOrDefault(c => c.WorldId == world - 1);
			if (lastBefore != null && lastBefore.GateId != 0)
			{
				Transform chapter = Host.Placeholder("Chapter" + lastBefore.ChapterId, map.transform).transform;
				Host.Placeholder("Level" + lastBefore.GateId, chapter, typeof(TALLANOR.ButtonWithStar)).transform.localPosition = new Vector3(0f, y, 0f);
				y += 150f;
			}
			foreach (int chapterId in LevelDataManager.GetChapterIdsByWorldId(world))
			{
				Transform chapter = Host.Placeholder("Chapter" + chapterId, map.transform).transform;
				foreach (int id in LevelDataManager.NodeIds.Where(id => LevelDataManager.GetChapterNo(id) == chapterId))
				{
					GameObject node = Host.Placeholder("Level" + id, chapter, typeof(TALLANOR.ButtonWithStar));
					node.transform.localPosition = new Vector3(id % 2 == 0 ? 120f : -120f, y, 0f);
					y += 150f;
				}
			}
			MapFrame frame = Host.Placeholder("MapFrame", map.transform, typeof(MapFrame)).GetComponent<MapFrame>();
			frame.transform.localPosition = new Vector3(0f, y / 2f, 0f);
			frame.Height = y + 200f;
			Host.Placeholder("AlterEgoMap");
			Host.Placeholder("MovementPath");
		}

		/// <summary>A switch of that setting in place of the blank button on the same object.</summary>
		public static TALLANOR.Button2DSwitch Switch(TALLANOR.Button2D button, GameSettingSwtichType kind)
		{
			GameObject go = button.gameObject;
			Object.DestroyImmediate(button);
			TALLANOR.Button2DSwitch toggle = go.AddComponent<TALLANOR.Button2DSwitch>();
			toggle.Kind = kind;
			return toggle;
		}

		/// <summary>
		/// The game screen: GameSceneManager on the scene root, the HUD ("GUIManager") and the board's
		/// elements ("GameScreenElements": board, character, boss) under it; PlayContent gives the values.
		/// </summary>
		static void GameScreen()
		{
			ScenePopups("GameScreen");
			GameObject root = Host.Placeholder("GameScreen", null, typeof(GameScenes.GameSceneManager));
			Host.Placeholder("GUIManager", root.transform, typeof(GUIManager));
			Transform elements = Host.Placeholder("GameScreenElements", root.transform, typeof(GameScenes.Utils.Board.BoardManager), typeof(CharacterManager), typeof(BossManager)).transform;
			// The board's layers, which the board finds by name: tiles, line path, cubes, bombs,
			// consequences, the hint finger.
			Host.Placeholder("1_BoardTile", elements);
			Host.Placeholder("05_LinePath", elements);
			Host.Placeholder("3_Cubes", elements, typeof(CubeManager));
			Host.Placeholder("4_Bombs", elements);
			Host.Placeholder("6_Consequence", elements);
			Host.Placeholder("7_FingerIndicator", elements);
			Host.Placeholder("TutorialManager", root.transform, typeof(TutorialManager));
			PlayContent.GameScreen(root);
		}
	}
}
