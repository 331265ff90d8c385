/*
 * Factory with one method that creates a fruit GameObject for a PlantType.
 */
namespace Prinelix.Crafting
{
    public interface IFruitFactory
    {
        UnityEngine.GameObject CreateFruit(PlantType type);
    }
}
