/*
 * Physical, pickupable object with an alive flag and a Kill call.
 */
namespace Prinelix
{
    public interface IKillable : Crafting.IPhysical, Crafting.IPickupable
    {
        bool IsAlive { get; }

        void Kill();
    }
}
