// Stand-in for UnityEngine's Object (engine is absent): identity, Unity's "fake null", names, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id;
        string _name;
        internal bool destroyed;     // a destroyed object compares equal to null
        internal bool isAsset;       // prefab assets and loaded resources: never found by Find*, never updated
        internal bool destroyQueued;

        public Object()
        {
            _id = ++_nextId;
            Engine.objects.Add(this);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name ?? ""; }
        internal virtual void SetName(string value) { _name = value; }

        public int GetInstanceID() { return _id; }

        // A memberwise copy registered as a new object (Instantiate of non-GameObject objects).
        internal Object ShallowCopy()
        {
            var o = (Object)MemberwiseClone();
            o._id = ++_nextId;
            o.destroyQueued = false;
            o.isAsset = false;
            Engine.objects.Add(o);
            return o;
        }

        internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return !Alive(a);
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o)
        {
            if (o == null) return !Alive(this);
            return o is Object other && this == other;
        }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        // Deferred: the object stays usable until the end of the frame (or until t seconds have passed).
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj) || obj.destroyQueued) return;
            obj.destroyQueued = true;
            Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
        }

        public static void DestroyImmediate(Object obj) { Lifecycle.DestroyNow(obj); }

        /// <summary>
        /// Both overloads ignore the flag in this stub, so assets are destroyed too, unlike Unity,
        /// which refuses to destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Lifecycle.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!Alive(go)) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.LiveObjects(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>()
        {
            foreach (Object o in Engine.LiveObjects(typeof(T))) return (T)(object)o;
            return default(T);
        }

        public static T[] FindObjectsOfType<T>()
        {
            var list = new List<T>();
            foreach (Object o in Engine.LiveObjects(typeof(T))) list.Add((T)(object)o);
            return list.ToArray();
        }
    }
}
