/*
 * Re-parents an object by clearing its current parent first, because Parent only attaches objects
 * that have none.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class IBaseExtensionMethods
    {
        public static void ParentTo(this IBase obj, Transform transform)
        {
            obj.transform.parent = null;
            obj.TransformParent = transform;
            obj.Parent();
        }
    }
}
