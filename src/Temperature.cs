/*
 * Temperature units whose Description text matches each name; FAHRENHEIT is the zero default.
 */
using System.ComponentModel;

public enum Temperature
{
    [Description("FAHRENHEIT")]
    FAHRENHEIT = 0,
    [Description("CELSIUS")]
    CELSIUS = 1
}
