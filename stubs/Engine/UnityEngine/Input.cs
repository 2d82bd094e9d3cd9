// Stand-in for Unity's UnityEngine.Input (+ KeyCode): no device here; a test can press a key for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        private static HashSet<KeyCode> _next = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _current = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition => Vector3.zero;

        /// <summary>True during the frame after SimulateKeyDown(key).</summary>
        public static bool GetKeyDown(KeyCode key) => _current.Contains(key);

        public static bool GetMouseButton(int button) => false;

        public static bool GetMouseButtonDown(int button) => false;

        /// <summary>For tests (not a Unity member): the key counts as pressed during the next frame only.</summary>
        public static void SimulateKeyDown(KeyCode key) => _next.Add(key);

        internal static void BeginFrame()
        {
            _current = _next;
            _next = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            _next = new HashSet<KeyCode>();
            _current = new HashSet<KeyCode>();
        }
    }
}
