// Stand-in for Unity's Input (engine not rebuilt): key, button, axis and mouse state set by the host; key changes are taken in at the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool anyPending, anyHeld;

        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                pending.Add(key);
            else
                pending.Remove(key);
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        public static void SetAnyKey(bool down) => anyPending = down;

        internal static void NextFrame()
        {
            previous = held;
            held = new HashSet<KeyCode>(pending);
            anyHeld = anyPending;
        }

        internal static void Clear()
        {
            pending.Clear();
            held.Clear();
            previous.Clear();
            axes.Clear();
            anyPending = anyHeld = false;
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => anyHeld || held.Count > 0;

        /// <summary>
        /// Key axes jump straight to -1, 0 or 1 here; Unity's GetAxis eases toward them, and only
        /// GetAxisRaw is unsmoothed.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v))
                return v;
            if (axisName == "Horizontal")
                return Keys(KeyCode.RightArrow, KeyCode.D) - Keys(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical")
                return Keys(KeyCode.UpArrow, KeyCode.W) - Keys(KeyCode.DownArrow, KeyCode.S);
            // An unknown axis gives 0 here; Unity throws an ArgumentException.
            return 0f;
        }

        static float Keys(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
    }
}
