/*
 * Extends ColliderSerializer for SphereCollider. It saves center and radius after the base enabled
 * and isTrigger fields, and loads them in the same order.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(SphereCollider))]
public class SphereColliderSerializer : ColliderSerializer
{
    public override JObject Save(Collider instance)
    {
        JObject collider = base.Save(instance);

        // The cast throws InvalidCastException for a collider that is not a SphereCollider, and
        // the same holds in Load.
        collider.AddField("center", JSerializer.Serialize(((SphereCollider)instance).center));
        collider.AddField("radius", JSerializer.Serialize(((SphereCollider)instance).radius));

        return collider;
    }

    public override void Load(JObject data, Collider instance)
    {
        base.Load(data, instance);

        ((SphereCollider)instance).center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
        ((SphereCollider)instance).radius = data.GetField("radius").GetValue<float>();
    }
}
