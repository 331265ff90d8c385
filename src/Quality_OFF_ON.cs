using System.ComponentModel;

/// <summary>
/// ON is pinned at 0 and OFF at 1: GraphicsMenu turns Screen.fullScreen into a value by that order.
/// </summary>
public enum Quality_OFF_ON
{
    [Description("OFF")]
    OFF = 1,
    [Description("ON")]
    ON = 0
}
