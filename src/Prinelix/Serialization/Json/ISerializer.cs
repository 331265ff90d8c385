namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// Converts values of one type to and from JSON. Implementations carry [CustomSerializerFor(typeof(X))]
    /// and a public parameterless constructor; JSerializer finds them by reflection.
    /// </summary>
    public interface ISerializer
    {
        JObject Serialize(object instance);
        object Deserialize(JObject data);
    }
}
