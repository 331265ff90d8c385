// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject (engine is absent).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go != null ? _go.transform : null; } }

        /// <summary>
        /// Any string is compared here; Unity logs an error when the tag has not been defined in
        /// the Tag Manager.
        /// </summary>
        public bool CompareTag(string tag) { return _go.CompareTag(tag); }

        internal override string GetName() { return _go != null ? _go.name : base.GetName(); }
        internal override void SetName(string value) { if (_go != null) _go.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Lifecycle.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;
        internal ScriptInfo info;   // its magic methods, looked up once

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        // The target may be private, declared on a base class, and take one (optional) argument.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, true);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, this); return null; }
            return Coroutines.Start(this, routine, methodName);
        }

        /// <summary>
        /// Only stopping by method name is offered on this stub's MonoBehaviour; Unity also has
        /// StopCoroutine overloads that take the Coroutine or the IEnumerator.
        /// </summary>
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName, null); }
        public void StopAllCoroutines() { Coroutines.Stop(this, null, null); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }

    public class ScriptableObject : Object
    {
        internal bool awoken;

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        // Runs Awake, then OnEnable, as Unity does for a new instance.
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Lifecycle.AwakeScriptable(so);
            return so;
        }
    }
}
