// Stand-in for the Unity engine (UnityEngine): Debug, writing one line per message to standard output.
using System;

namespace UnityEngine {
    public static class Debug {
        public static bool isDebugBuild { get { return Host.DevelopmentBuild; } }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.WriteLine(Text(message)); }
        /// <summary>
        /// The context object is ignored here, whereas in the Unity editor it marks the object that
        /// a logged message belongs to.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { LogError(exception); }
        public static void LogException(Exception exception, Object context) { LogError(exception); }

        /// <summary>Pauses the editor; a player goes on.</summary>
        public static void Break() { }

        /// <summary>
        /// Draws nothing here, whereas Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }
}
