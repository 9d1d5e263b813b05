// Stand-in for the engine's input, screen and clock (UnityEngine.Input, KeyCode, Screen, Time): the host presses, moves and releases; the frame loop keeps time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static Vector3 mouse;
        static bool held, down, up;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }
        /// <summary>
        /// Only button 0 is tracked: buttons 1 and 2 always read false in this stub, unlike Unity,
        /// which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        // Host side: the edges (Down / Up) last until the end of the next frame.
        public static void MouseDown(Vector3 position) { mouse = position; held = true; down = true; }
        public static void MouseMove(Vector3 position) { mouse = position; }
        public static void MouseUp(Vector3 position) { mouse = position; held = false; up = true; }
        public static void KeyDown(KeyCode key) { keys.Add(key); }
        public static void KeyUp(KeyCode key) { if (keys.Remove(key)) keysUp.Add(key); }

        internal static void ClearEdges() { down = up = false; keysUp.Clear(); }
        internal static void Reset() { ClearEdges(); held = false; keys.Clear(); mouse = new Vector3(0f, 0f, 0f); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static float dpi { get; set; } = 132f;
        internal static void Reset() { width = 1024; height = 768; dpi = 132f; }
    }

    public static class Time
    {
        internal static double t, rt;
        public static float time { get { return (float)t; } }
        public static float realtimeSinceStartup { get { return (float)rt; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Reset() { t = rt = 0; deltaTime = 0f; timeScale = 1f; frameCount = 0; }
    }
}
