using System;

namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// Marks an IComponentSerializer as the serializer of one component type (matched exactly).
    /// Named without the Attribute suffix because JSerializer looks it up as typeof(ComponentSerializerFor).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ComponentSerializerFor : Attribute
    {
        public Type type;

        public ComponentSerializerFor(Type type)
        {
            this.type = type;
        }
    }
}
