using UnityEngine;

namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// Typed base of the component serializers: the interface calls cast the component and forward
    /// to Save and Load.
    /// </summary>
    public abstract class ComponentSerializer<T> : IComponentSerializer where T : Component
    {
        public abstract JObject Save(T instance);

        public abstract void Load(JObject data, T instance);

        JObject IComponentSerializer.Serialize(Component instance)
        {
            return Save((T)instance);
        }

        void IComponentSerializer.Deserialize(JObject data, Component instance)
        {
            Load(data, (T)instance);
        }
    }
}
