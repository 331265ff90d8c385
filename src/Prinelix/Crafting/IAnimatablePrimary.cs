/*
 * Supplies idle and primary animations and checks whether a target permits primary use.
 */
namespace Prinelix.Crafting
{
    public interface IAnimatablePrimary
    {
        AnimationType Idle { get; }
        AnimationType Primary { get; }
        AnimationType PrimaryOnObject { get; }

        bool ValidatePrimary(IBase obj);
    }
}
