using UnityEngine;

namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// Saves and loads the state of an existing component. Implementations carry
    /// [ComponentSerializerFor(typeof(X))]; JSerializer finds them by reflection.
    /// </summary>
    public interface IComponentSerializer
    {
        JObject Serialize(Component instance);
        void Deserialize(JObject data, Component instance);
    }
}
