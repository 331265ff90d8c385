using Prinelix.Serialization.Json;

/// <summary>
/// Supplies the saved object data of a zone (null when the zone has none).
/// </summary>
public interface IZoneDataProvider
{
    JObject GetZoneData(Zone zone);
}
