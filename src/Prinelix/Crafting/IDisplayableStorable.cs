/*
 * Interface for things that supply a display name and a description.
 */
namespace Prinelix.Crafting
{
    public interface IDisplayableStorable
    {
        string GetDisplayName();
        string GetDescription();
    }
}
