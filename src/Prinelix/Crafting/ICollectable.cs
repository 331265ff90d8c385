namespace Prinelix.Crafting
{
    /// <summary>
    /// A small item kept in the pouch rather than the inventory.
    /// </summary>
    public interface ICollectable : IStorable, IDisplayableStorable
    {
    }
}
