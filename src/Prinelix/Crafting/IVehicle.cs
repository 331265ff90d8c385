/*
 * Base object exposing a VehicleMovement through its Vehicle property.
 */
namespace Prinelix.Crafting
{
    public interface IVehicle : IBase
    {
        VehicleMovement Vehicle { get; }
    }
}
