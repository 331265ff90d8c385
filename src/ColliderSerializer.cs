/*
 * Base serializer for Collider that writes enabled and isTrigger into a new JSON object. The box,
 * capsule, mesh and sphere serializers call this Save and Load first and then add their own
 * fields.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(Collider))]
public class ColliderSerializer : ComponentSerializer<Collider>
{
    public override JObject Save(Collider instance)
    {
        return new JObject(collider =>
        {
            collider.AddField("enabled", JSerializer.Serialize(instance.enabled));
            collider.AddField("isTrigger", JSerializer.Serialize(instance.isTrigger));
        });
    }

    public override void Load(JObject data, Collider instance)
    {
        instance.enabled = data.GetField("enabled").GetValue<bool>();
        instance.isTrigger = data.GetField("isTrigger").GetValue<bool>();
    }
}
