using System;

namespace Prinelix.Serialization.Json
{
    /// <summary>
    /// Marks an ISerializer as the serializer of one value type (matched exactly).
    /// Named without the Attribute suffix because JSerializer looks it up as typeof(CustomSerializerFor).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CustomSerializerFor : Attribute
    {
        public Type type;

        public CustomSerializerFor(Type type)
        {
            this.type = type;
        }
    }
}
