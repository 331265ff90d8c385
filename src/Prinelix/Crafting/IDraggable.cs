/*
 * Physical object with drag flags and settable linear and angular drag values.
 */
namespace Prinelix.Crafting
{
    public interface IDraggable : IPhysical
    {
        bool CanDrag { get; set; }
        bool IsDragging { get; set; }

        float CurrentDrag { get; set; }
        float CurrentAngularDrag { get; set; }
    }
}
