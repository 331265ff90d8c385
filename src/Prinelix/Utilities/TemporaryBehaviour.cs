/*
 * A lazily created singleton. Instance returns the cached T, or builds a new GameObject named "~"
 * plus T's name. Awake keeps the first instance alive across scene loads and destroys the
 * GameObject of any later duplicate.
 */
using System;
using UnityEngine;

namespace Prinelix.Utilities
{
    public class TemporaryBehaviour <T> : MonoBehaviour, IDisposable where T : MonoBehaviour 
    {
        private static T _Instance;
        public static T Instance {
            get {
                if (!_Instance) 
                    _Instance = new GameObject ("~" + typeof (T).Name).AddComponent <T> ();

                return _Instance; 
            }
        }

        protected virtual void Awake ()
        {
            if (_Instance) {
                BravaNia.Destroy <GameObject> (this.gameObject);
                return;
            }

            _Instance = this as T;
            DontDestroyOnLoad (this);
        }

        public virtual void Dispose ()
        {
            Debug.Log ("Disposed " + this.name);
            BravaNia.Destroy <GameObject> (this.gameObject);
        }
    }
}
