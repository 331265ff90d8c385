/*
 * Quality levels LAPTOP (0) through ULTRA (4), labelled by Description.
 */
using System.ComponentModel;

public enum Quality_LAPTOP_ULTRA
{
    [Description("LAPTOP")]
    LAPTOP,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA
}
