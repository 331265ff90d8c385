namespace Prinelix.Crafting
{
    /// <summary>
    /// Plants passed to DestroyPlant should come from CreatePlant, so a pooling factory can reuse
    /// them.
    /// </summary>
    public interface IPlantFactory
    {
        /// <summary>
        /// Creates a plant that is dependant on the plantType
        /// </summary>
        Plant CreatePlant(PlantType type);

        /// <summary>
        /// Destroys a plant which helps when the factory has a pool
        /// </summary>
        void DestroyPlant(Plant plant);
    }
}
