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
			PopupInSceneManager scenePopups = Host.Placeholder("PopupInSceneManager", main.transform, typeof(PopupInSceneManager)).GetComponent<PopupInSceneManager>();
			scenePopups.popupPrefabs = PrefabTable.Prefabs<Transform>(PrefabTable.ScenePopups);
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

		static void WelcomeScreen()
		{
			Host.Placeholder("WelcomeScreen");
		}

		/// <summary>
		/// A world's map: the scene root (the camera follows it) and the roots the map finds by name;
		/// "Map" is its own root so that it stays put while the camera scrolls.
		/// </summary>
		static void LevelSelect(int world)
		{
			global::LevelSelect levelSelect = Host.Placeholder("LevelSelect" + world, null, typeof(global::LevelSelect)).GetComponent<global::LevelSelect>();
			// The map glides to a stop after a drag, and the marker walks between nodes in two seconds.
			levelSelect.MoveFriction = 0.5f;
			levelSelect.IndicatorMovingTime = 2f;

			// The nodes of the world's chapters, "Map/Chapter<j>/Level<id>", in play order up the map.
			GameObject map = Host.Placeholder("Map");
			float y = 100f;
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

		static void GameScreen()
		{
			GameObject root = Host.Placeholder("GameScreen");
			Host.Placeholder("GUIManager", root.transform);
			Host.Placeholder("GameScreenElements", root.transform);
		}
	}
}
