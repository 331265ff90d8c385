/// <summary>
/// Layer indices of the project: IGNORE_RAYCAST is Unity's built-in layer 2, the game's own layers
/// start at 8. Used as `1 << Layers.X` in masks and compared with GameObject.layer.
/// </summary>
public static class Layers
{
    public const int IGNORE_RAYCAST = 2;
    public const int TERRAIN = 8;
    public const int TERRAIN_OBJECTS_DETAILS = 9;
    public const int INTERACTIVE_OBJECTS = 10;
    public const int CONSTRUCTIONS = 11;
    public const int CONSTRUCTIONS_SMALL = 12;
    public const int CONSTRUCTIONS_RAFTS = 13;
    public const int CONNECTOR_FOUNDATION = 14;
    public const int CONNECTOR_PANEL = 15;
    public const int PLAYER = 16;
    public const int PROJECTILES = 17;
    public const int PROJECTILE_HITBOXES = 18;
}
