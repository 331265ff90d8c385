/*
 * Exposes the single SkillType that an object requires.
 */
namespace Prinelix.Crafting
{
    public interface INeedSkills
    {
        SkillType SkillRequired { get; }
    }
}
