/*
 * Converts bindings and mouse options to and from a JObject. Save writes every public field whose
 * name starts with KEYS_, found by reflection, plus four options by name. Load reads the same keys
 * and skips any that are absent or JSON null.
 */
using System.Collections.Generic;
using System.Reflection;
using Prinelix.Serialization.Json;

/// <summary>
/// Key bindings and mouse options. Keys are names CInput understands: KeyCode names ("W",
/// "LeftShift", "Mouse0"), mouse directions ("Mouse Left") or joystick axes ("Joy1 Axis 3+").
/// Every KEYS_ field is saved under its own name; a key missing from the save keeps its default.
/// </summary>
public class InputSettings : ISaveable
{
    /// <summary>
    /// Adding a public string field with the KEYS_ prefix makes Save and Load handle it with no
    /// other change.
    /// </summary>
    public string KEYS_FORWARD = "W";
    public string KEYS_BACKWARD = "S";
    public string KEYS_LEFT = "A";
    public string KEYS_RIGHT = "D";
    public string KEYS_JUMP = "Space";
    public string KEYS_CROUCH = "LeftControl";
    public string KEYS_SPRINT = "LeftShift";
    public string KEYS_USE = "Mouse0";
    public string KEYS_PICKUP = "E";
    public string KEYS_DROP = "G";
    public string KEYS_DRAG = "Mouse1";
    public string KEYS_ROTATE = "R";
    public string KEYS_CRAFTING = "C";
    public string KEYS_INVENTORY = "Tab";
    public string KEYS_FREE_HANDS = "X";
    public string KEYS_TORCH = "F";
    public string KEYS_WATCH = "T";
    public string KEYS_PAUSE_MENU = "P";
    public string KEYS_LOOK_UP = "Mouse Up";
    public string KEYS_LOOK_DOWN = "Mouse Down";
    public string KEYS_LOOK_LEFT = "Mouse Left";
    public string KEYS_LOOK_RIGHT = "Mouse Right";

    public string KEYS_FORWARD_MAP_EDITOR = "W";
    public string KEYS_BACKWARD_MAP_EDITOR = "S";
    public string KEYS_LEFT_MAP_EDITOR = "A";
    public string KEYS_RIGHT_MAP_EDITOR = "D";
    public string KEYS_UP_MAP_EDITOR = "E";
    public string KEYS_DOWN_MAP_EDITOR = "Q";
    public string KEYS_DASH_MAP_EDITOR = "LeftShift";
    public string KEYS_POSITION_MAP_EDITOR = "Alpha1";
    public string KEYS_ROTATE_MAP_EDITOR = "Alpha2";
    public string KEYS_FOCUS_MAP_EDITOR = "F";
    public string KEYS_CLONE_MAP_EDITOR = "V";
    public string KEYS_DELETE_MAP_EDITOR = "Delete";

    public Quality_OFF_ON CrouchToggle = Quality_OFF_ON.OFF;
    public Quality_OFF_ON InvertY = Quality_OFF_ON.OFF;
    /// <summary>
    /// No range is enforced here on either mouse value.
    /// </summary>
    public float MouseSmoothness = 0.5f;
    public float MouseSensitivity = 0.5f;

    #region ISaveable

    public JObject Save()
    {
        JObject data = new JObject();

        foreach (FieldInfo field in KeyFields())
        {
            data.AddField(field.Name, JSerializer.Serialize(field.GetValue(this)));
        }

        data.AddField("CrouchToggle", JSerializer.Serialize(this.CrouchToggle));
        data.AddField("InvertY", JSerializer.Serialize(this.InvertY));
        data.AddField("MouseSmoothness", JSerializer.Serialize(this.MouseSmoothness));
        data.AddField("MouseSensitivity", JSerializer.Serialize(this.MouseSensitivity));

        return data;
    }

    public void Load(JObject data)
    {
        foreach (FieldInfo field in KeyFields())
        {
            var key = data.GetField(field.Name);
            // The implicit bool is false for both a missing field and a JSON null, so the default
            // stays in either case.
            if (key)
            {
                // Every KEYS_ field is set from a string, so each must be of type string.
                field.SetValue(this, key.GetValue<string>());
            }
        }

        var crouchToggle = data.GetField("CrouchToggle");
        if (crouchToggle)
        {
            this.CrouchToggle = JSerializer.Deserialize<Quality_OFF_ON>(crouchToggle);
        }

        var invertY = data.GetField("InvertY");
        if (invertY)
        {
            this.InvertY = JSerializer.Deserialize<Quality_OFF_ON>(invertY);
        }

        var mouseSmoothness = data.GetField("MouseSmoothness");
        if (mouseSmoothness)
        {
            this.MouseSmoothness = mouseSmoothness.GetValue<float>();
        }

        var mouseSensitivity = data.GetField("MouseSensitivity");
        if (mouseSensitivity)
        {
            this.MouseSensitivity = mouseSensitivity.GetValue<float>();
        }
    }

    #endregion

    /// <summary>
    /// Only public instance fields are scanned; the prefix leaves out CrouchToggle and the mouse
    /// values, which Save and Load handle by name.
    /// </summary>
    private static IEnumerable<FieldInfo> KeyFields()
    {
        foreach (FieldInfo field in typeof(InputSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.Name.StartsWith("KEYS_"))
            {
                yield return field;
            }
        }
    }
}
