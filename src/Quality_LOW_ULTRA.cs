/*
 * Quality levels LOW (0) through ULTRA (3), labelled by Description.
 */
using System.ComponentModel;

public enum Quality_LOW_ULTRA
{
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA
}
