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

    public virtual void Load(JObject data)
    {
        JObject prefab = data.GetField("prefab");
        if (prefab)
        {
            _prefabId = prefab.GetValue<string>();
        }

        // Map editor objects carry no reference and keep the id made for them.
        JObject reference = data.GetField("reference");
        if (reference)
        {
            ReferenceId = reference.GetValue<string>();
        }
    }
}
