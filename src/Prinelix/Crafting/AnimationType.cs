namespace Prinelix.Crafting
{
    /// <summary>
    /// An item animation of the player's arms. Each name is the animator state it plays
    /// (type.ToString()); None plays nothing.
    /// </summary>
    public enum AnimationType
    {
        None
    }
}
