/*
 * Serializes the settings shared by Joint components into one JSON object and writes them back on
 * load. These are the anchor, the axis, auto-configuration of the connected anchor, the break
 * force and torque, and collision between the connected bodies.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(Joint))]
public class JointSerializer : ComponentSerializer<Joint>
{
    public override JObject Save(Joint instance)
    {
        return new JObject(joint =>
        {
            joint.AddField("anchor", JSerializer.Serialize(instance.anchor));
            joint.AddField("autoConfigureConnectedAnchor", JSerializer.Serialize(instance.autoConfigureConnectedAnchor));
            joint.AddField("axis", JSerializer.Serialize(instance.axis));
            joint.AddField("breakForce", JSerializer.Serialize(instance.breakForce));
            joint.AddField("breakTorque", JSerializer.Serialize(instance.breakTorque));
            joint.AddField("enableCollision", JSerializer.Serialize(instance.enableCollision));
        });
    }

    /// <summary>
    /// Each key here must match the one written in Save, since Load looks fields up by name.
    /// </summary>
    public override void Load(JObject data, Joint instance)
    {
        // Vectors go through JSerializer.Deserialize, while scalar fields read their value
        // directly with GetValue.
        instance.anchor = JSerializer.Deserialize<Vector3>(data.GetField("anchor"));
        instance.autoConfigureConnectedAnchor = data.GetField("autoConfigureConnectedAnchor").GetValue<bool>();
        instance.axis = JSerializer.Deserialize<Vector3>(data.GetField("axis"));
        instance.breakForce = data.GetField("breakForce").GetValue<float>();
        instance.breakTorque = data.GetField("breakTorque").GetValue<float>();
        instance.enableCollision = data.GetField("enableCollision").GetValue<bool>();
    }
}
