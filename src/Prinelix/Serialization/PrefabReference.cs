/*
 * Pairs a loaded prefab GameObject with the string id it is saved under.
 */
using UnityEngine;

namespace Prinelix.Serialization
{
    public class PrefabReference
    {
        public GameObject GameObject;
        public string Id;
    }
}
