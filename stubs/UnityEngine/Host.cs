// Stand-in for the Unity engine (UnityEngine): the host's side of the engine, driven by the start program and the tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Host {
        public const float FrameTime = 1f / 30f;
        public static bool DevelopmentBuild;
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>A scene object whose content is a blank placeholder; active; its components get Awake/OnEnable now.</summary>
        public static GameObject Placeholder(string name, Transform parent = null, params Type[] components) {
            return Engine.MakePlaceholder(name, parent, false, components);
        }
        /// <summary>A prefab asset placeholder: not in the scene, no life-cycle calls; Instantiate clones it into the scene.</summary>
        public static GameObject Prefab(string name, params Type[] components) {
            return Engine.MakePlaceholder(name, null, true, components);
        }
        /// <summary>The scene's root objects (active and inactive), in creation order; prefabs excluded.</summary>
        public static IEnumerable<GameObject> Roots() {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.transform.parent == null) yield return go;
        }

        public static void Step() { Engine.Step(); }
        public static void Run(float seconds) {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001));
            for (int i = 0; i < frames; i++) Engine.Step();
        }
        public static void Reset() { Engine.Reset(); }

        // Input queue: one entry is applied per frame.
        public static void Press(Vector2 screen, GameObject only = null) { Engine.inputQueue.Enqueue(new Engine.InputEntry(Engine.InputKind.Press, screen, only)); }
        public static void Move(Vector2 screen) { Engine.inputQueue.Enqueue(new Engine.InputEntry(Engine.InputKind.Move, screen, null)); }
        public static void Release(Vector2 screen) { Engine.inputQueue.Enqueue(new Engine.InputEntry(Engine.InputKind.Release, screen, null)); }
        public static void Key(KeyCode key) { Engine.inputQueue.Enqueue(new Engine.InputEntry(Engine.InputKind.Key, Vector2.zero, null) { key = key }); }
        public static bool InputPending { get { return Engine.inputQueue.Count > 0; } }
    }
}
