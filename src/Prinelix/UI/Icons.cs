/*
 * Maps each interactive object type to a small and a medium icon sprite. The static constructor
 * fills both maps once, on first use. Sprites come from the Icons/Small and Icons/Medium resource
 * folders and are matched to prefabs by name, with each matched prefab's BaseObject supplying the
 * type key. A lookup for a type with no icon returns null.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using Prinelix.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public static class Icons
    {
        static Dictionary<InteractiveObjectType, Sprite> _smallIcons = new Dictionary<InteractiveObjectType, Sprite>();
        static Dictionary<InteractiveObjectType, Sprite> _mediumIcons = new Dictionary<InteractiveObjectType, Sprite>();

        /// <summary>
        /// This runs on the first access to Icons. If Prefabs.PrefabReferences is empty at that
        /// moment, no sprite matches, and nothing here loads the maps again.
        /// </summary>
        static Icons()
        {
            LoadIcons();
        }

        private static void LoadIcons()
        {
            _smallIcons.Clear();
            _mediumIcons.Clear();

            var smallSprites = Resources.LoadAll<Sprite>("Icons/Small");
            foreach (var spr in smallSprites)
            {
                foreach (var prefabRef in Prefabs.PrefabReferences)
                {
                    // Names must match exactly and case-sensitively: a sprite Axe matches a prefab
                    // Axe but not axe.
                    if (prefabRef.GameObject.name.Equals(spr.name))
                    {
                        // Every prefab whose name matches a sprite must carry a BaseObject,
                        // because its type is read without a null check.
                        InteractiveObjectType type = prefabRef.GameObject.GetComponent<BaseObject>().CType.IType;
                        // The first sprite found for a type is kept, and later matches for the
                        // same type are ignored.
                        if (!_smallIcons.ContainsKey(type))
                        {
                            _smallIcons.Add(type, spr);
                        }
                    }
                }
            }

            var mediumSprites = Resources.LoadAll<Sprite>("Icons/Medium");
            foreach (var spr in mediumSprites)
            {
                foreach (var prefabRef in Prefabs.PrefabReferences)
                {
                    if (prefabRef.GameObject.name.Equals(spr.name))
                    {
                        InteractiveObjectType type = prefabRef.GameObject.GetComponent<BaseObject>().CType.IType;
                        if (!_mediumIcons.ContainsKey(type))
                        {
                            _mediumIcons.Add(type, spr);
                        }
                    }
                }
            }
        }

        public static Sprite GetSmallIcon(InteractiveObjectType type)
        {
            // TryGetValue leaves sprite null for a missing type, so the caller gets null instead
            // of an exception.
            Sprite sprite;
            _smallIcons.TryGetValue(type, out sprite);
            return sprite;
        }

        public static Sprite GetMediumIcon(InteractiveObjectType type)
        {
            Sprite sprite;
            _mediumIcons.TryGetValue(type, out sprite);
            return sprite;
        }
    }
}
