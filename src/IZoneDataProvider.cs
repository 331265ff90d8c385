using Prinelix.Serialization.Json;

/// <summary>
/// Supplies a zone's saved entry, with its "Objects" (null when there is none).
/// </summary>
public interface IZoneDataProvider
{
    JObject GetZoneData(Zone zone);
}
