// Stand-in for UnityEngine's GameObject (engine is absent): component list, activation, tags, look-ups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform _transform;
        bool _activeSelf = true;
        string _tag = "Untagged";
        internal bool keepOnLoad;   // DontDestroyOnLoad, kept on the root

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.assetDepth > 0;
            _transform = new Transform();
            Attach(_transform);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any int is stored here; Unity only accepts layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here, and null becomes Untagged; Unity throws when the tag is
            // not defined in the Tag Manager.
            set { _tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag) { return _tag == tag; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = _transform.parent;
                return _activeSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        // In the scene, not destroyed and active: gets callbacks, is found by Find*.
        internal bool IsLive { get { return !destroyed && !isAsset && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool wasLive = IsLive;
            _activeSelf = value;
            Lifecycle.LiveChanged(this, wasLive);
        }

        internal void Attach(Component c)
        {
            c._go = this;
            components.Add(c);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Adds the [RequireComponent] types first; Awake and OnEnable run at once on an active object.
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add '" + type + "' to " + name);
                return null;
            }
            if (type == typeof(Transform)) return _transform;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
                return null;
            }
            // Attached before its required components are added, so that two components that require each other end.
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only m_Type0 is read here; Unity's RequireComponent can also name two more
                // types, which it adds too.
                Type t = req.m_Type0;
                if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            }
            if (c is MonoBehaviour mb && IsLive) Lifecycle.Activate(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), 0, true, false)); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = Collect(typeof(T), 1, includeInactive, true);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Cast<T>(Collect(typeof(T), 1, includeInactive, false));
        }

        public T GetComponentInParent<T>()
        {
            var l = Collect(typeof(T), -1, false, true);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }

        static T[] Cast<T>(List<Component> list)
        {
            var result = new T[list.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
            return result;
        }

        // direction: 0 = this object only, 1 = this and its children depth-first, -1 = this and its parents.
        List<Component> Collect(Type type, int direction, bool includeInactive, bool firstOnly)
        {
            var result = new List<Component>();
            var todo = new List<GameObject> { this };
            while (todo.Count > 0 && !(firstOnly && result.Count > 0))
            {
                GameObject go = todo[todo.Count - 1];
                todo.RemoveAt(todo.Count - 1);
                bool active = includeInactive || direction == 0 || go.activeInHierarchy;
                if (active)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c)) { result.Add(c); if (firstOnly) break; }
                if (direction > 0 && active)
                {
                    var ch = go._transform.children;
                    for (int i = ch.Count - 1; i >= 0; i--) todo.Add(ch[i].gameObject);
                }
                else if (direction < 0 && go._transform.parent != null) todo.Add(go._transform.parent.gameObject);
            }
            return result;
        }

        // Calls the named parameterless method on every MonoBehaviour of this object.
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                var m = c is MonoBehaviour ? Lifecycle.FindMethod(c.GetType(), methodName, false) : null;
                if (m == null) continue;
                received = true;
                Lifecycle.Call(c, m);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
        }

        /// <summary>
        /// An undefined tag simply finds nothing here; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (Object o in Engine.LiveObjects(typeof(GameObject)))
                if (((GameObject)o)._tag == tag) return (GameObject)o;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
    }
}
