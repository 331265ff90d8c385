/*
 * Reload contract: an animation, a reloaded flag, and a check on which pickupable can reload it.
 */
namespace Prinelix.Crafting
{
    public interface IReloadable
    {
        AnimationType ReloadAnimation { get; }
        bool Reloaded { get; }

        bool CanReloadWith(IPickupable pickupable);
        void Reload();
    }
}
