// Stand-in for the Unity engine (UnityEngine): Application (level loading through the host's scene table), Screen and SystemInfo.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Application {
        internal static string levelName = "";
        internal static string pendingLevel;

        public static void LoadLevel(string name) {
            if (name == null || !Host.Scenes.ContainsKey(name)) {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table");
                return;
            }
            pendingLevel = name;
        }
        public static void LoadLevel(int index) {
            if (index < 0 || index >= Host.Scenes.Count) {
                Debug.LogError("Level " + index + " couldn't be loaded because it is not in the scene table");
                return;
            }
            pendingLevel = Host.Scenes.Keys.ElementAt(index);
        }
        public static string loadedLevelName { get { return levelName; } }
        public static int loadedLevel { get { return Host.Scenes.Keys.ToList().IndexOf(levelName); } }
        public static bool isLoadingLevel { get { return pendingLevel != null; } }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed to Android in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage {
            get {
                CultureInfo c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !Equals(c, CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse(c.EnglishName, out SystemLanguage lang) ? lang : SystemLanguage.English;
            }
        }

        public static string persistentDataPath { get { return Host.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Host.StreamingAssetsPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class Screen {
        /// <summary>
        /// Width, height and dpi are fixed in this stub, unlike Unity, which reports the real
        /// display; Camera's aspect and pixel sizes follow these numbers.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 960; } }
        public static float dpi { get { return 326f; } }
    }

    public static class SystemInfo {
        /// <summary>Made once and kept in the data folder, so it stays the same for that folder.</summary>
        public static string deviceUniqueIdentifier {
            get {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(path)) {
                    string id = File.ReadAllText(path).Trim();
                    if (id.Length > 0) return id;
                }
                string made = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(path, made);
                return made;
            }
        }
        public static string deviceModel { get { return "Host " + Environment.OSVersion.Platform; } }
    }
}
