/// <summary>
/// A saveable object that is recreated from a registered prefab on load (Prefabs.CreatePrefabFromId)
/// and that other objects refer to by its ReferenceId.
/// </summary>
public interface ISaveablePrefab : ISaveable
{
    string PrefabId { get; }
    string ReferenceId { get; }
}
