using Prinelix.Serialization.Json;

/// <summary>
/// Anything that writes its state to a JObject and reads it back from the same layout.
/// </summary>
public interface ISaveable
{
    JObject Save();
    void Load(JObject data);
}
