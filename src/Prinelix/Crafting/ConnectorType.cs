/*
 * Lists sixteen connector kinds with NONE first as zero; the three campfire extension levels hold
 * the values 13, 14 and 15.
 */
namespace Prinelix.Crafting
{
    public enum ConnectorType
    {
        NONE,
        FOUNDATION,
        FLOOR,
        WALL,
        ROOF,
        RAFT,
        OUTRIGGER,
        VEHICLE_MAST,
        DOOR,
        SHELF,
        HALF_WALL,
        RAFT_FLOOR,
        VEHICLE_MOTOR,
        CAMPFIRE_EXTENSION_LEVEL_1,
        CAMPFIRE_EXTENSION_LEVEL_2,
        CAMPFIRE_EXTENSION_LEVEL_3
    }
}
