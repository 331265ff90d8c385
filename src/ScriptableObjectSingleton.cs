/*
 * Lazily returns a loaded object of type T, creates a fresh in-memory instance when none is found,
 * then caches it.
 */
using UnityEngine;

public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject {

    private static T _Instance;
    public static T Instance {
        get {
            if (!_Instance) {
                _Instance = FindObjectOfType<T>();
                if (!_Instance) {
                    _Instance = CreateInstance<T>();
                }
            }
            return _Instance;
        }
    }

}
