/*
 * Extension helpers for GameObjects, Transforms, lists, Slinq sequences and DateTime. First and
 * Last return default(T) on an empty list, and the layer and name helpers search the whole
 * hierarchy, inactive objects included.
 */
using System.Collections.Generic;
using UnityEngine;

using Prinelix.Crafting;
using Smooth.Slinq;

namespace Prinelix.Utilities
{
    public static class ExtensionMethods
    {
        public static void SetLayerRecursively(this GameObject go, int layer)
        {
            // Unity's bool conversion makes this return for both a null and a destroyed
            // GameObject.
            if (!go) return;
            // The result includes go's own Transform, so the root gets the layer as well; the true
            // argument also reaches inactive children.
            foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// An empty list returns default(T), so for a list of ints an empty list and a list
        /// starting with 0 both give 0.
        /// </summary>
        public static T First<T>(this IList<T> list) 
        {
            if (list.Count > 0)
                return list[0];
            else
                return default(T);
        }

        public static T Last<T>(this IList<T> list) 
        {
            if (list.Count > 0)
                return list[list.Count - 1];
            else
                return default(T);
        }

        public static bool DoesntContain <T> (this IList<T> list, T item)
        {
            return !list.Contains (item);
        }
        
        public static bool DoesntContain <T, C> (this Slinq<T, C> list, T item) {
            return !list.Contains (item);
        }

        /// <summary>
        /// Returns the same list so that calls can be chained; an out-of-range index throws just as
        /// the indexer does.
        /// </summary>
        public static List <T> Swap <T> (this List <T> list, int indexA, int indexB) 
        {
            T aux = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = aux;

            return list;
        }

        /// <summary>
        /// Stops at the first element whose Equals accepts obj; a null element makes item.Equals
        /// throw.
        /// </summary>
        public static bool Find <T> (this IList <T> list, T obj)
        {
            for (int i = 0; i < list.Count; i++) {
                var item = list [i];
                if (item.Equals (obj)) {
                    return true;
                }
            }
            return false;
        }
        
        public static System.DateTime RemoveHours(this System.DateTime time, float hours) {
            return time.AddHours(-hours);
        }

        public static void CheckForProjectilesInChildren(this Transform transform)
        {
            // Covers this transform and its active descendants; the root's own BaseObject is
            // skipped just below.
            var childComponents = transform.gameObject.GetComponentsInChildren<BaseObject>();
            foreach (var component in childComponents) {
                if (component.transform == transform)
                    continue;

                if (component.gameObject.layer == Layers.PROJECTILES) {
                    // Only objects that are on the projectile layer and also implement IProjectile
                    // get past here. They are unparented in the scene, their TransformParent is
                    // cleared, Parent() is called, and then they are Reset.
                    var projectile = component as IProjectile;
                    if (projectile != null) {
                        component.gameObject.transform.parent = null;
                        component.TransformParent = null;
                        component.Parent();
                        projectile.Reset();
                    }
                }
            }
        }

        public static Transform FindNestedChild(this Transform transform, string name) {
            // The transform itself comes first in this array, so a root with the matching name is
            // returned before any child with that name.
            var children = transform.GetComponentsInChildren<Transform>(true);
            foreach (var child in children) {
                if (child.name == name) {
                    return child;
                }
            }
            return null;
        }
    }
}
