/*
 * Draggable object with a settable flag marking it as a platform.
 */
namespace Prinelix.Crafting
{
    public interface IPlatform : IDraggable
    {
        bool IsPlatform { get; set; }
    }
}
