// Stand-in for cInput 2 (spelled CInput in this game; the asset is absent): named actions bound to key names
// and axes bound to actions, read through UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CInput
{
    private static readonly Dictionary<string, string[]> _actions = new Dictionary<string, string[]>();
    private static readonly Dictionary<string, string[]> _axes = new Dictionary<string, string[]>();
    private static readonly Dictionary<string, KeyCode?> _keyCodes = new Dictionary<string, KeyCode?>();

    public static void Clear()
    {
        _actions.Clear();
        _axes.Clear();
    }

    public static void SetKey(string action, string primary)
    {
        SetKey(action, primary, null);
    }

    public static void SetKey(string action, string primary, string secondary)
    {
        _actions[action] = new[] { primary, secondary };
        AxisKeyTracker.Watch(primary);
        AxisKeyTracker.Watch(secondary);
    }

    // Rebinds the primary key and keeps the secondary; an unknown action is defined.
    public static void ChangeKey(string action, string primary)
    {
        string[] keys;
        SetKey(action, primary, _actions.TryGetValue(action, out keys) ? keys[1] : null);
    }

    public static void SetAxis(string axis, string negativeAction, string positiveAction)
    {
        _axes[axis] = new[] { negativeAction, positiveAction };
    }

    public static bool GetKey(string action)
    {
        return ActionValue(action) > 0f;
    }

    public static bool GetKeyDown(string action)
    {
        return AnyKey(action, true);
    }

    public static bool GetKeyUp(string action)
    {
        return AnyKey(action, false);
    }

    public static bool GetButton(string action) { return GetKey(action); }
    public static bool GetButtonDown(string action) { return GetKeyDown(action); }
    public static bool GetButtonUp(string action) { return GetKeyUp(action); }

    // The Unity axis of that name when it is set, else positive minus negative action, in -1..1.
    public static float GetAxis(string axis)
    {
        float value = Input.GetAxis(axis);
        if (value != 0f) return value;
        string[] actions;
        if (!_axes.TryGetValue(axis, out actions)) return 0f;
        return Math.Clamp(ActionValue(actions[1]) - ActionValue(actions[0]), -1f, 1f);
    }

    public static float GetCalibratedAxisInput(string axis)
    {
        return Input.GetAxisRaw(axis);
    }

    // Stand-in only: the KeyCode of an action's primary key (null when unbound or not a KeyCode name),
    // so that the host can press the key bound to an action.
    public static KeyCode? GetPrimaryKeyCode(string action)
    {
        string[] keys;
        return action != null && _actions.TryGetValue(action, out keys) ? ParseKeyCode(keys[0]) : null;
    }

    private static float ActionValue(string action)
    {
        string[] keys;
        if (action == null || !_actions.TryGetValue(action, out keys)) return 0f;
        return Math.Max(KeyValue(keys[0]), KeyValue(keys[1]));
    }

    private static bool AnyKey(string action, bool down)
    {
        string[] keys;
        if (action == null || !_actions.TryGetValue(action, out keys)) return false;
        return KeyEdge(keys[0], down) || KeyEdge(keys[1], down);
    }

    private static bool KeyEdge(string key, bool down)
    {
        if (string.IsNullOrEmpty(key)) return false;
        KeyCode? code = ParseKeyCode(key);
        if (code.HasValue) return down ? Input.GetKeyDown(code.Value) : Input.GetKeyUp(code.Value);
        return AxisKeyTracker.Edge(key, down);
    }

    // How far a named key is pressed, 0..1: a KeyCode, or one direction of a mouse, wheel or joystick axis.
    internal static float KeyValue(string key)
    {
        if (string.IsNullOrEmpty(key)) return 0f;
        KeyCode? code = ParseKeyCode(key);
        if (code.HasValue) return Input.GetKey(code.Value) ? 1f : 0f;
        switch (key)
        {
            case "Mouse Left": return Math.Clamp(-Input.GetAxis("Mouse X"), 0f, 1f);
            case "Mouse Right": return Math.Clamp(Input.GetAxis("Mouse X"), 0f, 1f);
            case "Mouse Up": return Math.Clamp(Input.GetAxis("Mouse Y"), 0f, 1f);
            case "Mouse Down": return Math.Clamp(-Input.GetAxis("Mouse Y"), 0f, 1f);
            case "Mouse Wheel Up": return Math.Clamp(Input.GetAxis("Mouse ScrollWheel"), 0f, 1f);
            case "Mouse Wheel Down": return Math.Clamp(-Input.GetAxis("Mouse ScrollWheel"), 0f, 1f);
        }
        // "Joy1 Axis 3+" / "Joy1 Axis 3-"
        char sign = key[key.Length - 1];
        if (key.StartsWith("Joy", StringComparison.Ordinal) && key.Contains(" Axis ") && (sign == '+' || sign == '-'))
        {
            float value = Input.GetAxisRaw(key.Substring(0, key.Length - 1));
            return Math.Clamp(sign == '+' ? value : -value, 0f, 1f);
        }
        return 0f;
    }

    private static KeyCode? ParseKeyCode(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        KeyCode? code;
        if (!_keyCodes.TryGetValue(key, out code))
        {
            KeyCode parsed;
            code = char.IsLetter(key[0]) && Enum.TryParse(key, out parsed) ? parsed : (KeyCode?)null;
            _keyCodes[key] = code;
        }
        return code;
    }

    // Axis-made keys (mouse moves, wheel, joystick axes) have no Input.GetKeyDown: like cInput's own component,
    // this records which of them are held at the end of each frame, so that a frame's edges stay the same
    // all through that frame.
    private class AxisKeyTracker : MonoBehaviour
    {
        private static AxisKeyTracker _tracker;
        private static readonly HashSet<string> _watched = new HashSet<string>();
        private static HashSet<string> _held = new HashSet<string>(), _heldBefore = new HashSet<string>();
        private static int _heldFrame = -1;

        public static void Watch(string key)
        {
            if (string.IsNullOrEmpty(key) || ParseKeyCode(key).HasValue) return;
            _watched.Add(key);
            EnsureTracker();
        }

        public static bool Edge(string key, bool down)
        {
            EnsureTracker();
            bool recorded = _heldFrame == Time.frameCount;
            bool now = recorded ? _held.Contains(key) : KeyValue(key) > 0f;
            bool before = (recorded ? _heldBefore : _held).Contains(key);
            return down ? now && !before : !now && before;
        }

        private static void EnsureTracker()
        {
            if (_tracker) return;
            var go = new GameObject("cInput");
            DontDestroyOnLoad(go);
            _tracker = go.AddComponent<AxisKeyTracker>();
        }

        private void LateUpdate()
        {
            _heldBefore = _held;
            _held = new HashSet<string>();
            foreach (string key in _watched)
            {
                if (KeyValue(key) > 0f) _held.Add(key);
            }
            _heldFrame = Time.frameCount;
        }
    }
}
