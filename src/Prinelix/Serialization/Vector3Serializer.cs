/*
 * Writes a Vector3's three floats into a JObject under x, y and z, and rebuilds the vector by
 * reading those fields by name in constructor order. Neither method keeps state, so one instance
 * can serve any number of values.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Serialization
{
    /// <summary>
    /// A Vector3 as {"x","y","z"}; the floats round-trip exactly.
    /// </summary>
    [CustomSerializerFor(typeof(Vector3))]
    public class Vector3Serializer : ISerializer
    {
        public JObject Serialize(object instance)
        {
            Vector3 v = (Vector3)instance;
            return new JObject(data =>
            {
                data.AddField("x", v.x);
                data.AddField("y", v.y);
                data.AddField("z", v.z);
            });
        }

        public object Deserialize(JObject data)
        {
            return new Vector3(data.GetField("x").GetValue<float>(),
                               data.GetField("y").GetValue<float>(),
                               data.GetField("z").GetValue<float>());
        }
    }
}
