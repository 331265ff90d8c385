/*
 * Fixed frame rate choices, OFF first, each labelled by its Description.
 */
using System.ComponentModel;

public enum Quality_FixedFrameRate
{
    [Description("OFF")]
    OFF,
    [Description("30 FPS")]
    FPS_30,
    [Description("60 FPS")]
    FPS_60
}
