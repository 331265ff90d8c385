using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of often spawned prefabs (scenery, particles) through one ObjectPool per
/// prefab. A released instance is deactivated and moved under its pool until CreatePooled hands it
/// out again.
/// </summary>
public static class ObjectPoolManager
{
    private static Dictionary<GameObject, ObjectPool> _pools = new Dictionary<GameObject, ObjectPool>();
    private static Dictionary<GameObject, ObjectPool> _poolOfInstance = new Dictionary<GameObject, ObjectPool>();

    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectPool pool;
        // A pool is destroyed with its level, and made again on the next use.
        if (!_pools.TryGetValue(prefab, out pool) || !pool)
        {
            pool = new GameObject("~ObjectPool_" + prefab.name).AddComponent<ObjectPool>();
            pool.Prefab = prefab;
            _pools[prefab] = pool;
        }

        GameObject instance = pool.Instanciate(position, rotation);
        _poolOfInstance[instance] = pool;
        return instance;
    }

    /// <summary>
    /// Puts a pooled instance back; anything not made by CreatePooled is destroyed. Either way the
    /// instance leaves its parent at once, so callers releasing children one by one (GetChild(0))
    /// see the next child move up.
    /// </summary>
    public static void DestroyPooled(GameObject instance)
    {
        ObjectPool pool;
        if (_poolOfInstance.TryGetValue(instance, out pool) && pool)
        {
            pool.Recycle(instance);
            return;
        }

        _poolOfInstance.Remove(instance);
        instance.transform.SetParent(null);
        Object.Destroy(instance);
    }
}
