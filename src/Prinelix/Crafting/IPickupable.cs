/*
 * Storable, displayable object that can be picked up and held: pickup flags, a local holding
 * position and rotation, and Hold to switch the held state.
 */
namespace Prinelix.Crafting
{
    public interface IPickupable : IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, IBase
    {
        bool CanPickUp { get; set; }
        bool IsPickedUp { get; set; }
        UnityEngine.Vector3 LocalHoldingPosition { get; }
        UnityEngine.Vector3 LocalHoldingRotation { get; }

        void Hold(bool hold);
    }
}
