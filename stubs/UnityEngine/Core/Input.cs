// Stand-in for UnityEngine's Input (engine is absent): key, button and axis states set by the host, computed per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsPressed = new HashSet<string>();
        static HashSet<string> buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string pendingInputString = "";

        // Unity's default virtual buttons that are keys.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
            { "Cancel", new[] { KeyCode.Escape } },
        };

        // ---- host side ----

        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }

        // Down for the next frame only, then up.
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static void SetButton(string buttonName, bool down) { if (down) buttonsHeld.Add(buttonName); else buttonsHeld.Remove(buttonName); }

        public static void PressButton(string buttonName) { buttonsPressed.Add(buttonName); }

        // The typed text of the next frame.
        public static void SetInputString(string text) { pendingInputString = text ?? ""; }

        internal static void BeginFrame()
        {
            keysBefore = keysNow;
            keysNow = new HashSet<KeyCode>(held);
            keysNow.UnionWith(pressed);
            pressed.Clear();
            buttonsBefore = buttonsNow;
            buttonsNow = new HashSet<string>(buttonsHeld);
            buttonsNow.UnionWith(buttonsPressed);
            buttonsPressed.Clear();
            foreach (var pair in buttonKeys)
                foreach (KeyCode k in pair.Value)
                    if (keysNow.Contains(k)) buttonsNow.Add(pair.Key);
            inputString = pendingInputString;
            pendingInputString = "";
        }

        internal static IEnumerable<KeyCode> KeysDown()
        {
            foreach (KeyCode k in keysNow) if (!keysBefore.Contains(k)) yield return k;
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); keysNow.Clear(); keysBefore.Clear();
            buttonsHeld.Clear(); buttonsPressed.Clear(); buttonsNow.Clear(); buttonsBefore.Clear();
            axes.Clear();
            pendingInputString = inputString = "";
        }

        // ---- game side ----

        public static string inputString { get; private set; } = "";

        public static bool anyKey { get { return keysNow.Count > 0 || buttonsNow.Count > 0; } }
        public static bool anyKeyDown { get { foreach (KeyCode k in KeysDown()) return true; return false; } }

        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }

        public static bool GetKey(string name) { return KeyFromName(name) is KeyCode k && GetKey(k); }
        public static bool GetKeyDown(string name) { return KeyFromName(name) is KeyCode k && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { return KeyFromName(name) is KeyCode k && GetKeyUp(k); }

        public static bool GetButton(string buttonName) { return buttonsNow.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return buttonsNow.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return !buttonsNow.Contains(buttonName) && buttonsBefore.Contains(buttonName); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Axes ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel", ...) hold what the host set.
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        // Accepts KeyCode names ("LeftShift") and Unity's key names ("left shift", "a", "1", "[1]", "up", "enter").
        static KeyCode? KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1]) && n[2] == ']') return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
            }
            n = n.Replace(" ", "").Replace("ctrl", "control").Replace("cmd", "command");
            if (!char.IsDigit(n[0]) && Enum.TryParse(n, true, out KeyCode key)) return key;
            return null;
        }
    }
}
