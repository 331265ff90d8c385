// Stand-in for UnityEngine.Serialization's FormerlySerializedAsAttribute (engine is absent): a marker, no data migration.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string _oldName;
        public FormerlySerializedAsAttribute(string oldName) { _oldName = oldName; }
        public string oldName { get { return _oldName; } }
    }
}
