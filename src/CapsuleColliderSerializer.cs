/*
 * Extends ColliderSerializer for CapsuleCollider. On save it adds center, radius, height and
 * direction to the base JSON object, and on load it reads the same four fields back after the base
 * fields.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(CapsuleCollider))]
public class CapsuleColliderSerializer : ColliderSerializer
{
    public override JObject Save(Collider instance)
    {
        JObject collider = base.Save(instance);

        collider.AddField("center", JSerializer.Serialize(((CapsuleCollider)instance).center));
        collider.AddField("radius", JSerializer.Serialize(((CapsuleCollider)instance).radius));
        collider.AddField("height", JSerializer.Serialize(((CapsuleCollider)instance).height));
        // direction is Unity's index for the axis the capsule runs along (0 for X, 1 for Y, 2 for
        // Z), stored as a plain integer.
        collider.AddField("direction", JSerializer.Serialize(((CapsuleCollider)instance).direction));

        return collider;
    }

    public override void Load(JObject data, Collider instance)
    {
        base.Load(data, instance);

        ((CapsuleCollider)instance).center = JSerializer.Deserialize<Vector3>(data.GetField("center"));
        ((CapsuleCollider)instance).radius = data.GetField("radius").GetValue<float>();
        ((CapsuleCollider)instance).height = data.GetField("height").GetValue<float>();
        ((CapsuleCollider)instance).direction = data.GetField("direction").GetValue<int>();
    }
}
