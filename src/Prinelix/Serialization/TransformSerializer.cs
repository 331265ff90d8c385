/*
 * Saves and restores a Transform's local position, rotation and scale as three named JSON fields,
 * each value converted by JSerializer. The ComponentSerializerFor attribute lets JSerializer pick
 * this class for Transform components, and the base class casts the component before calling Save
 * or Load.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Serialization
{
    /// <summary>
    /// A Transform's local pose: "localPosition", "localRotation", "localScale" (Constructing reads
    /// the first two directly). Load sets them relative to the current parent.
    /// </summary>
    [ComponentSerializerFor(typeof(Transform))]
    public class TransformSerializer : ComponentSerializer<Transform>
    {
        public override JObject Save(Transform instance)
        {
            return new JObject(transform =>
            {
                transform.AddField("localPosition", JSerializer.Serialize(instance.localPosition));
                // Rotation is stored as a Quaternion, not Euler angles.
                transform.AddField("localRotation", JSerializer.Serialize(instance.localRotation));
                transform.AddField("localScale", JSerializer.Serialize(instance.localScale));
            });
        }

        public override void Load(JObject data, Transform instance)
        {
            // The field names must match those written in Save, so renaming one means changing
            // both together.
            instance.localPosition = JSerializer.Deserialize<Vector3>(data.GetField("localPosition"));
            instance.localRotation = JSerializer.Deserialize<Quaternion>(data.GetField("localRotation"));
            instance.localScale = JSerializer.Deserialize<Vector3>(data.GetField("localScale"));
        }
    }
}
