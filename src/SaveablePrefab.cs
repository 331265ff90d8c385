using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// Base of every object saved with the world. Save writes the "prefab" id the loaders recreate the
/// object from and the "reference" id other objects use to find it; subclasses add their own fields.
/// </summary>
public abstract class SaveablePrefab : SaveableReference, ISaveablePrefab
{
    [SerializeField]
    private string _prefabId;

    public string PrefabId
    {
        get { return _prefabId; }
        set { _prefabId = value; }
    }

    public virtual JObject Save()
    {
        JObject data = new JObject();
        data.AddField("prefab", PrefabId);
        data.AddField("reference", ReferenceId);
        return data;
    }

    /// <summary>
    /// The prefab id is already set: loaders create the object from it before Load.
    /// </summary>
    public virtual void Load(JObject data)
    {
        ReferenceId = data.GetField("reference").GetValue<string>();
    }
}
