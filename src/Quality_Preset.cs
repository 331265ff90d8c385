using System.ComponentModel;

/// <summary>
/// CUSTOM must stay last: GraphicsMenu drops the last description from the list it cycles through
/// and shows CUSTOM with SetCustomOption.
/// </summary>
public enum Quality_Preset
{
    [Description("NONE")]
    NONE,
    [Description("LAPTOP")]
    LAPTOP,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA,
    [Description("CUSTOM")]
    CUSTOM
}
