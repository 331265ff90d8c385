/*
 * Vertical sync choices: off, one frame or two frames, labelled by Description.
 */
using System.ComponentModel;

public enum Quality_VerticalSync
{
    [Description("OFF")]
    OFF,
    [Description("ONE FRAME")]
    ONE_FRAME,
    [Description("TWO FRAMES")]
    TWO_FRAMES
}
