namespace Prinelix.Crafting
{
    public interface ICraftingDisplayableStorable : IDisplayableStorable
    {
        /// <summary>
        /// Health or durability as a fraction from 0 to 1.
        /// </summary>
        float GetHealth();
        InteractiveObjectClassification GetClassification();
    }
}
