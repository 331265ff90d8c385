/*
 * Writes a Quaternion's four floats into a JObject under x, y, z and w, and rebuilds the
 * Quaternion from them. Deserialize reads the fields by name and passes them to the constructor in
 * that same x, y, z, w order.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Serialization
{
    /// <summary>
    /// A Quaternion as {"x","y","z","w"}, stored as is (not normalized).
    /// </summary>
    [CustomSerializerFor(typeof(Quaternion))]
    public class QuaternionSerializer : ISerializer
    {
        public JObject Serialize(object instance)
        {
            // The unboxing cast throws InvalidCastException for anything but a Quaternion.
            Quaternion q = (Quaternion)instance;
            return new JObject(data =>
            {
                data.AddField("x", q.x);
                data.AddField("y", q.y);
                data.AddField("z", q.z);
                data.AddField("w", q.w);
            });
        }

        public object Deserialize(JObject data)
        {
            return new Quaternion(data.GetField("x").GetValue<float>(),
                                  data.GetField("y").GetValue<float>(),
                                  data.GetField("z").GetValue<float>(),
                                  data.GetField("w").GetValue<float>());
        }
    }
}
