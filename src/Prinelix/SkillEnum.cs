/*
 * Declares skill categories and skill types with explicit values from zero; the skill types list
 * only skinning variants.
 */
namespace Prinelix
{
    public enum SkillCategoryType
    {
        Crafting = 0,
        Farming = 1,
        FireLighting = 2,
        Skinning = 3
    }

    public enum SkillType
    {
        SkinningCrab = 0,
        SkinningBird = 1,
        SkinningBoar = 2,
        SkinningSnake = 3,
        SkinningShark = 4
    }
}
