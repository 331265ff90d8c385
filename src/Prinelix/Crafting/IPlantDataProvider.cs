namespace Prinelix.Crafting
{
    /// <summary>
    /// This interface retrieves a given species' data
    /// </summary>
    public interface IPlantDataProvider 
    {
        /// <summary>
        /// Any PlantType can be passed here, including NONE, which is 0.
        /// </summary>
        PlantData RetrieveDataFor(PlantType plantType);
    }
}
