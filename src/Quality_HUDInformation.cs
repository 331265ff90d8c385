/*
 * HUD information choices, OFF or item names, labelled by Description.
 */
using System.ComponentModel;

public enum Quality_HUDInformation
{
    [Description("OFF")]
    OFF,
    [Description("ITEM NAMES")]
    ITEM_NAMES
}
