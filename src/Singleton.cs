/*
 * Lazily finds and caches the component of type T, and searches again once it is destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

    private static T _Instance;
    public static T Instance {
        get {
            if (!_Instance) {
                _Instance = FindObjectOfType<T>();
            }
            return _Instance;
        }

        protected set { _Instance = value; }
    }
    
}
