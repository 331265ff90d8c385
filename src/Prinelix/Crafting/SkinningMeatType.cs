/*
 * Lists three meat sizes, Small, Medium and Large, numbered 0 to 2.
 */
namespace Prinelix.Crafting
{
    public enum SkinningMeatType
    {
        Small,
        Medium,
        Large
    }
}
