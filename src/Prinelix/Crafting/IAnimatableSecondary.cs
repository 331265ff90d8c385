/*
 * Supplies secondary animations and checks whether a target permits secondary use.
 */
namespace Prinelix.Crafting
{
    public interface IAnimatableSecondary
    {
        AnimationType SecondaryIdle { get; }
        AnimationType Secondary { get; }

        bool ValidateSecondary(IBase obj);
    }
}
