/*
 * Joins the crafting and placing contracts and adds a Dismantle action.
 */
namespace Prinelix.Crafting
{
    public interface IConstructable : ICraftable, IPlaceable
    {
        void Dismantle();
    }
}
