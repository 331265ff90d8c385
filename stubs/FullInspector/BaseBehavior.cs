// Stand-in for Full Inspector (absent): BaseBehavior, a MonoBehaviour, and its inspector attributes, which
// only shape the editor and are inert here.
using System;
using UnityEngine;

namespace FullInspector
{
    public class BaseBehavior : MonoBehaviour
    {
        // Full Inspector restores its own serialized state here; the stand-in keeps none.
        protected virtual void Awake()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public InspectorHeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorMarginAttribute : Attribute
    {
        public InspectorMarginAttribute(int margin) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public InspectorRangeAttribute(float min, float max) { }
    }
}
