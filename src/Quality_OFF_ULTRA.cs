/*
 * Levels OFF (0) through ULTRA (4), each labelled by Description.
 */
using System.ComponentModel;

public enum Quality_OFF_ULTRA
{
    [Description("OFF")]
    OFF,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA
}
