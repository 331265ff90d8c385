namespace Prinelix.Crafting
{
    /// <summary>
    /// The item group shown in the inventory tooltip; the names are shown as written.
    /// </summary>
    public enum InteractiveObjectClassification
    {
        NONE,
        Food,
        Tool,
        Medical,
        Craftable,
        Awesome
    }
}
