/*
 * Lists seventeen crafting categories; NONE comes first, so it is the zero and default value.
 */
namespace Prinelix.Crafting
{
    public enum Category
    {
        NONE,
        TOOL,
        FOUNDATION,
        FLOOR,
        WALL,
        PANEL,
        STEPS,
        ROOF,
        DOOR,
        WEDGE_FOUNDATION,
        WEDGE_FLOOR,
        RAFT,
        ARCH,
        WINDOW,
        RAFT_FLOORS,
        RAFT_PROPULSION,
        FARMING_PLOT
    }
}
