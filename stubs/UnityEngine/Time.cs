// Stand-in for the Unity engine (UnityEngine): Time, advanced by the host by a fixed step each frame.
namespace UnityEngine {
    public static class Time {
        internal static float gameTime, realTime, levelLoadTime;
        internal static int frames;
        static float scale = 1f;

        public static float time { get { return gameTime; } }
        public static float deltaTime { get { return Host.FrameTime * scale; } }
        public static float unscaledTime { get { return realTime; } }
        public static float unscaledDeltaTime { get { return Host.FrameTime; } }
        /// <summary>
        /// Moves only by the host's fixed step, like unscaledTime, whereas Unity reads the real
        /// clock, which also runs between frames and while the game is paused.
        /// </summary>
        public static float realtimeSinceStartup { get { return realTime; } }
        public static float timeSinceLevelLoad { get { return gameTime - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return frames; } }
        public static float timeScale {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance() {
            gameTime += Host.FrameTime * scale;
            realTime += Host.FrameTime;
            frames++;
        }
        internal static void Reset() {
            gameTime = realTime = levelLoadTime = 0f;
            frames = 0;
            scale = 1f;
        }
    }
}
