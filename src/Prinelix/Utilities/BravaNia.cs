/*
 * Static helpers for shuffling lists and for destroying Unity objects. When the target is already
 * null or destroyed they log a warning rather than skipping it silently. The batch and child forms
 * loop over the single-object forms, so each missing element logs its own warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class BravaNia 
    {
        /// <summary>
        /// A single shared generator is used because System.Random instances created close together
        /// can get the same time-based seed.
        /// </summary>
        private static readonly System.Random _sharedRandom = new System.Random();

        /// <summary>
        /// Fisher–Yates shuffle from the back: each pass swaps slot n with a random index in 0..n.
        /// For three items, n is 2 and then 1, and k ranges over 0–2 and then 0–1. Lists with zero
        /// or one item are left unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                int k;
                T value;
                n--;
                k = _sharedRandom.Next(n + 1);
                value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        public static bool IsNullOrDestroyed(this object value)
        {
            // UnityEngine.Object overrides Equals, so Equals(null) also catches Unity objects that
            // have been destroyed while the C# reference is still set.
            return value == null || value.Equals(null);
        }

        public static void Destroy <T> (this T component) where T : UnityEngine.Object
        {
            if(component) {
                UnityEngine.Object.Destroy (component);
                component = null;
            } else {
                Debug.LogWarning ("BravaNia::Destroy(): Object was marked to destroy but was null.");
            }
        }

        public static void DestroyAll <T> (T[] components) where T : UnityEngine.Object
        {
            for (int i = 0; i < components.Length; i++) 
                Destroy <T> (components [i]);
        }

        public static void DestroyImmediate <T> (T component, bool sceneObjects = false) where T : UnityEngine.Object
        {
            if(component) {
                UnityEngine.Object.DestroyImmediate (component, sceneObjects);
                component = null;
            } else {
                Debug.LogWarning ("BravaNia::DestroyImmediate(): Object was marked to destroy but was null.");
            }
        }

        public static void DestroyAllImmediate <T> (T[] components, bool sceneObjects = false) where T : UnityEngine.Object
        {
            for (int i = 0; i < components.Length; i++) 
                DestroyImmediate <T> (components [i], sceneObjects);
        }

        public static void DestroyAllChildren (this Transform transform)
        {
            foreach (Transform child in transform) {
                // Object.Destroy is deferred to the end of the frame, so the children stay in the
                // hierarchy while this loop walks them.
                Destroy <GameObject> (child.gameObject);
            }
        }
    }
}
