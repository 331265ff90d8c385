/*
 * Antialiasing choices; each Description holds the label text for its value.
 */
using System.ComponentModel;

public enum Quality_Antialiasing
{
    [Description("OFF")]
    OFF,
    [Description("FXAA")]
    FXAA
}
