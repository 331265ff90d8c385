/*
 * Lists three crafter states; CRAFTING comes first, so it is the default value.
 */
namespace Prinelix.Crafting
{
    public enum CrafterState
    {
        CRAFTING,
        BUILDING,
        FARMING
    }
}
