/*
 * Levels OFF (0) through HIGH (3), each labelled by Description.
 */
using System.ComponentModel;

public enum Quality_OFF_HIGH
{
    [Description("OFF")]
    OFF,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH
}
