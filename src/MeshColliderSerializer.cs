/*
 * Adds the MeshCollider convex flag on top of the enabled and isTrigger fields from
 * ColliderSerializer, in both save and load.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(MeshCollider))]
public class MeshColliderSerializer : ColliderSerializer
{
    public override JObject Save(Collider instance)
    {
        JObject collider = base.Save(instance);

        // The cast fails for any collider that is not a MeshCollider.
        collider.AddField("convex", JSerializer.Serialize(((MeshCollider)instance).convex));

        return collider;
    }

    public override void Load(JObject data, Collider instance)
    {
        base.Load(data, instance);

        ((MeshCollider)instance).convex = data.GetField("convex").GetValue<bool>();
    }
}
