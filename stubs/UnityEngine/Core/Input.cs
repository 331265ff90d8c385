// Stand-in for UnityEngine's Input (engine is absent): key and axis states set by the host, key and button states computed per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static HashSet<string> buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Unity's default virtual buttons that are keys.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
        };

        // ---- host side ----

        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }

        // Down for the next frame only, then up.
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void BeginFrame()
        {
            keysBefore = keysNow;
            keysNow = new HashSet<KeyCode>(held);
            keysNow.UnionWith(pressed);
            pressed.Clear();
            buttonsBefore = buttonsNow;
            buttonsNow = new HashSet<string>();
            foreach (var pair in buttonKeys)
                foreach (KeyCode k in pair.Value)
                    if (keysNow.Contains(k)) buttonsNow.Add(pair.Key);
        }

        internal static IEnumerable<KeyCode> KeysDown()
        {
            foreach (KeyCode k in keysNow) if (!keysBefore.Contains(k)) yield return k;
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); keysNow.Clear(); keysBefore.Clear();
            buttonsNow.Clear(); buttonsBefore.Clear();
            axes.Clear();
        }

        // ---- game side ----

        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }

        public static bool GetButtonDown(string buttonName) { return buttonsNow.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }

        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Axes ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel", ...) hold what the host set.
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
    }
}
