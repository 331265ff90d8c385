/*
 * Lazily finds and caches the instance of T for FullInspector behaviours; subclasses may assign
 * it.
 */
using UnityEngine;
using FullInspector;

public class FISingleton<T> : BaseBehavior where T : MonoBehaviour {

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
