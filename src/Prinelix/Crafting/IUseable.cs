/*
 * Useable object: use flags, a single-use marker, a UsingConstraint, and Use and UseOnObject
 * calls.
 */
namespace Prinelix.Crafting
{
    public interface IUseable : IAnimatablePrimary, IBase
    {
        bool CanUse { get; set; }
        bool CanUseOnObjects { get; set; }
        bool SingleUse { get; }
        UsingConstraint UsingConstraints { get; }

        void Use();
        void UseOnObject(IBase obj);
    }
}
