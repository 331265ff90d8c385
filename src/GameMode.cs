/*
 * Game mode enum; NORMAL is its only value.
 */
using System.ComponentModel;

public enum GameMode
{
    [Description("NORMAL")]
    NORMAL
}
