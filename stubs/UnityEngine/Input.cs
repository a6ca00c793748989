// Stand-in for the Unity engine (UnityEngine): Input (mouse, touches and keys), fed one queued entry per frame by the host.
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only one touch ever exists, finger 0, driven by the pointer. multiTouchEnabled is stored but
    /// ignored, whereas Unity reports one Touch for each finger.
    /// </summary>
    public static class Input {
        static bool held, down, up;
        static Vector2 pointer, lastPointer;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static TouchPhase phase;
        static bool touching;
        static bool reset;   // ResetInputAxes: everything reads as released until the next frame

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }
        /// <summary>
        /// Only button 0 ever answers here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held && !reset; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down && !reset; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up && !reset; }

        public static int touchCount { get { return touching && !reset ? 1 : 0; } }
        public static Touch[] touches { get { return touchCount == 1 ? new[] { MakeTouch() } : new Touch[0]; } }
        public static Touch GetTouch(int index) {
            if (touchCount == 0 || index != 0) throw new UnityException("Index out of bounds.");
            return MakeTouch();
        }
        static Touch MakeTouch() {
            return new Touch { fingerId = 0, position = pointer, deltaPosition = pointer - lastPointer, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
        }

        public static bool GetKey(KeyCode key) { return !reset && (keysHeld.Contains(key) || (key == KeyCode.Mouse0 && held)); }
        public static bool GetKeyDown(KeyCode key) { return !reset && (keysDown.Contains(key) || (key == KeyCode.Mouse0 && down)); }
        public static bool GetKeyUp(KeyCode key) { return !reset && (keysUp.Contains(key) || (key == KeyCode.Mouse0 && up)); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        /// <summary>Unity's key names: "a", "1", "[1]" (keypad), "space", "return", "escape", "up", "f1", ...</summary>
        static KeyCode KeyFromName(string name) {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            switch (n) {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            // Names not matched above fall back to the lowercased KeyCode member name, so "space"
            // or "f1" work, but Unity names such as "left ctrl" or "right alt" throw here.
            foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
                if (k.ToString().ToLowerInvariant() == n) return k;
            throw new System.ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool anyKey { get { return !reset && (keysHeld.Count > 0 || held); } }
        public static bool anyKeyDown { get { return !reset && (keysDown.Count > 0 || down); } }

        /// <summary>Everything reads as released for the rest of this frame, as in Unity.</summary>
        public static void ResetInputAxes() { reset = true; }

        // Called by the host at the start of each frame.
        internal static void BeginFrame() {
            down = up = reset = false;
            lastPointer = pointer;
            keysUp.Clear();
            foreach (KeyCode k in keysHeld) keysUp.Add(k);
            // A key sent by Host.Key reads as held only on the frame it is applied and as released
            // on the next frame, whereas Unity keeps GetKey true for as long as the key stays
            // down.
            keysHeld.Clear();
            keysDown.Clear();
            if (touching) {
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) touching = false;
                else phase = TouchPhase.Stationary;
            }
        }
        internal static void ApplyPress(Vector2 screen) {
            pointer = lastPointer = screen;
            held = down = true;
            touching = true;
            phase = TouchPhase.Began;
        }
        internal static void ApplyMove(Vector2 screen) {
            pointer = screen;
            if (held) { touching = true; phase = TouchPhase.Moved; }
        }
        internal static void ApplyRelease(Vector2 screen) {
            pointer = screen;
            if (held) up = true;
            held = false;
            touching = true;
            phase = TouchPhase.Ended;
        }
        internal static void ApplyKey(KeyCode key) {
            keysDown.Add(key);
            keysHeld.Add(key);
        }
        internal static void Reset() {
            held = down = up = touching = reset = false;
            pointer = lastPointer = Vector2.zero;
            keysDown.Clear(); keysHeld.Clear(); keysUp.Clear();
        }
    }
}
