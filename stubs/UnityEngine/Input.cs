// Stand-in for UnityEngine.Input: keys, mouse buttons and axes set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_release = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static readonly List<Event> s_events = new List<Event>();

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }

        public static float GetAxis(string axisName)
        {
            return s_axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        // ---- stand-in only ----

        /// <summary>Stand-in only: holds or releases a key (or mouse button, KeyCode.Mouse0..6) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key))
            {
                s_down.Add(key);
                if (key < KeyCode.Mouse0)
                    s_events.Add(new Event(key, s_held.Contains(KeyCode.LeftShift) || s_held.Contains(KeyCode.RightShift)));
            }
            else if (!down && s_held.Remove(key))
                s_up.Add(key);
        }

        /// <summary>Stand-in only: holds or releases mouse button b.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            SetKey(KeyCode.Mouse0 + button, down);
        }

        /// <summary>Stand-in only: sets a named axis ("Mouse X", ...); it keeps that value until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        /// <summary>Stand-in only: the key goes down in the next frame and up in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            s_release.Add(key);
        }

        internal static List<Event> TakeEvents()
        {
            var list = new List<Event>(s_events);
            s_events.Clear();
            if (list.Count == 0)
                list.Add(new Event());
            return list;
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            foreach (KeyCode k in s_release)
                if (s_held.Remove(k))
                    s_up.Add(k);
            s_release.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_release.Clear();
            s_axes.Clear();
            s_events.Clear();
        }
    }
}
