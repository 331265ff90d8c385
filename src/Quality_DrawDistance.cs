using System.ComponentModel;

/// <summary>
/// On Short the highest level of detail is skipped (PrefabProcessor).
/// </summary>
public enum Quality_DrawDistance
{
    [Description("SHORT")]
    Short,
    [Description("MEDIUM")]
    Medium,
    [Description("LONG")]
    Long
}
