/*
 * Saves and restores a BoxCollider's center and size as JSON fields, added on top of the enabled
 * and isTrigger fields that ColliderSerializer handles.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(BoxCollider))]
public class BoxColliderSerializer : ColliderSerializer
{
    public override JObject Save(Collider instance)
    {
        JObject collider = base.Save(instance);

        // The cast throws InvalidCastException if a collider other than a BoxCollider is passed.
        collider.AddField("center", JSerializer.Serialize(((BoxCollider)instance).center));
        collider.AddField("size", JSerializer.Serialize(((BoxCollider)instance).size));

        return collider;
    }

    public override void Load(JObject data, Collider instance)
    {
        base.Load(data, instance);

        ((BoxCollider)instance).center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
        ((BoxCollider)instance).size = JSerializer.Deserialize<Vector3>(data.GetField("size"));
    }
}
