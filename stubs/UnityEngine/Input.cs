// Stand-in for UnityEngine.Input: keys, mouse buttons, pointer position and touches that the host
// or a test sets; "Down"/"Up" hold for the frame after they are set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, A, B, C, D, E, F, G, LeftShift, RightShift, LeftAlt, RightAlt, LeftControl }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();
        static readonly bool[] mouse = new bool[3];
        static readonly int[] mouseDownAt = { -1, -1, -1 }, mouseUpAt = { -1, -1, -1 };
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }

        /// <summary>Host side: presses or releases a key now.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) downAt[key] = Time.frameCount;
            if (!down) held.Remove(key);
        }
        /// <summary>Host side: presses or releases a mouse button now.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (down && !mouse[button]) mouseDownAt[button] = Time.frameCount;
            if (!down && mouse[button]) mouseUpAt[button] = Time.frameCount;
            mouse[button] = down;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && downAt[key] == Time.frameCount;
        public static bool GetMouseButton(int button) => mouse[button];
        public static bool GetMouseButtonDown(int button) => mouseDownAt[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => mouseUpAt[button] == Time.frameCount;

        internal static void ResetState()
        {
            held.Clear(); downAt.Clear();
            for (int i = 0; i < 3; i++) { mouse[i] = false; mouseDownAt[i] = mouseUpAt[i] = -1; }
            touchCount = 0;
            mousePosition = Vector3.zero;
        }
    }
}
