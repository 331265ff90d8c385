/*
 * Names building materials, with display text held in Description attributes. INVALID is -1 and
 * NONE is 0, so an unset value reads as NONE. TARP is declared after STEEL but holds 4, which
 * places it between PLANK and CORRUGATED by value.
 */
using System.ComponentModel; 

namespace Prinelix.Crafting
{
    public enum MaterialType
    {
        INVALID = -1,
        NONE = 0,

        [Description("Driftwood")]
        DRIFTWOOD = 1,
        [Description("Wood")]
        WOOD = 2,
        [Description("Plank")]
        PLANK = 3,
        [Description("Corrugated")]
        CORRUGATED = 5,
        [Description("Container")]
        CONTAINER = 6,
        [Description("Steel")]
        STEEL = 7,
        [Description("Tarp")]
        TARP = 4,
        [Description("Barrel")]
        BARREL = 8,
        [Description("Buoy Balls")]
        BALLS = 9,
        [Description("Tyres")]
        TYRES = 10,
    }
}
