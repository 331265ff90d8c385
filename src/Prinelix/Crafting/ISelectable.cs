/*
 * Base object that also exposes a Selecting value.
 */
namespace Prinelix.Crafting
{
    public interface ISelectable : IBase
    {
        Selecting Selecting { get; }
    }
}
