using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Stand-in models (hand drill, knife, meat, paddle) shown in the player's hands during event
    /// sequences instead of the real held item. They are kept inactive until a sequence shows one.
    /// </summary>
    public class EventItemProxies : MonoBehaviour
    {
        [Serializable]
        public class ItemProxy
        {
            public InteractiveObjectType Type;
            public GameObject Proxy;
        }

        [SerializeField] private ItemProxy[] _proxies = new ItemProxy[0];

        public GameObject GetProxy(InteractiveObjectType type)
        {
            for (int i = 0; i < _proxies.Length; i++)
            {
                if (_proxies[i].Type == type)
                    return _proxies[i].Proxy;
            }

            Debug.LogError("EventItemProxies::GetProxy:: No proxy found for [" + type + "]");
            return null;
        }

        /// <summary>
        /// True while any proxy is showing.
        /// </summary>
        public bool CheckProxiesActive()
        {
            for (int i = 0; i < _proxies.Length; i++)
            {
                if (_proxies[i].Proxy && _proxies[i].Proxy.activeSelf)
                    return true;
            }

            return false;
        }
    }
}
