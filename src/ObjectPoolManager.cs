using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of often spawned prefabs (scenery, particles). A released instance is
/// deactivated and moved under the pool object until CreatePooled hands it out again.
/// </summary>
public static class ObjectPoolManager
{
    private static Dictionary<GameObject, Stack<GameObject>> _pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> _prefabOfInstance = new Dictionary<GameObject, GameObject>();
    private static Transform _poolRoot;

    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Stack<GameObject> pool;
        if (_pools.TryGetValue(prefab, out pool))
        {
            while (pool.Count > 0)
            {
                GameObject instance = pool.Pop();
                // Instances destroyed with their level are dropped.
                if (!instance)
                {
                    _prefabOfInstance.Remove(instance);
                    continue;
                }

                instance.transform.SetParent(null);
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                instance.SetActive(true);
                return instance;
            }
        }

        GameObject created = Object.Instantiate(prefab, position, rotation);
        _prefabOfInstance[created] = prefab;
        return created;
    }

    /// <summary>
    /// Puts a pooled instance back; anything not made by CreatePooled is destroyed. Either way the
    /// instance leaves its parent at once, so callers releasing children one by one (GetChild(0))
    /// see the next child move up.
    /// </summary>
    public static void DestroyPooled(GameObject instance)
    {
        if (!instance)
            return;

        GameObject prefab;
        if (!_prefabOfInstance.TryGetValue(instance, out prefab) || !prefab)
        {
            _prefabOfInstance.Remove(instance);
            instance.transform.SetParent(null);
            Object.Destroy(instance);
            return;
        }

        if (!_poolRoot)
        {
            _poolRoot = new GameObject("~ObjectPool").transform;
        }

        instance.SetActive(false);
        instance.transform.SetParent(_poolRoot);

        Stack<GameObject> pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            _pools.Add(prefab, pool);
        }
        if (!pool.Contains(instance))
        {
            pool.Push(instance);
        }
    }
}
