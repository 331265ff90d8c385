// Stand-in for the engine's script lifecycle (engine is absent): magic methods by name, activation, destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class ScriptInfo
    {
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnGUI;
    }

    internal static class Lifecycle
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, ScriptInfo> infos = new Dictionary<Type, ScriptInfo>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        // The most-derived instance method of that name (any visibility) taking no argument, or one if allowed.
        internal static MethodInfo FindMethod(Type type, string name, bool allowOneArg)
        {
            var key = (type, name, allowOneArg);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo oneArg = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) { found = m; break; }
                    if (n == 1 && allowOneArg) oneArg = m;
                }
                found ??= oneArg;
            }
            methods[key] = found;
            return found;
        }

        internal static ScriptInfo Info(Type t)
        {
            if (infos.TryGetValue(t, out ScriptInfo info)) return info;
            info = new ScriptInfo
            {
                Awake = FindMethod(t, "Awake", false),
                OnEnable = FindMethod(t, "OnEnable", false),
                OnDisable = FindMethod(t, "OnDisable", false),
                Start = FindMethod(t, "Start", false),
                Update = FindMethod(t, "Update", false),
                LateUpdate = FindMethod(t, "LateUpdate", false),
                FixedUpdate = FindMethod(t, "FixedUpdate", false),
                OnDestroy = FindMethod(t, "OnDestroy", false),
                OnGUI = FindMethod(t, "OnGUI", false),
            };
            infos[t] = info;
            return info;
        }

        // Calls a script method; an exception is logged and the caller goes on.
        internal static object Call(Object target, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        // The object became live (or the component was added to a live object): Awake once, then OnEnable.
        internal static void Activate(MonoBehaviour b)
        {
            ScriptInfo info = b.info ??= Info(b.GetType());
            if (!b.awoken)
            {
                b.awoken = true;
                Engine.behaviours.Add(b);
                Call(b, info.Awake);
            }
            if (!b.destroyed && b.enabled && !b.enableCalled && b.gameObject.IsLive)
            {
                b.enableCalled = true;
                Call(b, info.OnEnable);
                if (!b.started) Engine.startQueue.Add(b);
            }
        }

        internal static void Deactivate(MonoBehaviour b)
        {
            Coroutines.Stop(b, null, null);
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, b.info.OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.destroyed || !b.awoken || b.gameObject == null || !b.gameObject.IsLive) return;
            if (!b.enabled)
            {
                if (b.enableCalled) { b.enableCalled = false; Call(b, b.info.OnDisable); }
            }
            else Activate(b);
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.IsLive;
            if (live && !wasLive) ActivateTree(go);
            else if (wasLive && !live) DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Activate(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (go.IsLive && child.gameObject.IsLive) ActivateTree(child.gameObject);
        }

        // Called after the object stopped being live; its children that were active go with it.
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Deactivate(mb);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.gameObject.destroyed) DeactivateTree(child.gameObject);
        }

        internal static void MakeAsset(GameObject go)
        {
            bool wasLive = go.IsLive;
            SetAsset(go);
            if (wasLive) DeactivateTree(go);
        }

        static void SetAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform child in go.transform.children) SetAsset(child.gameObject);
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            ScriptInfo info = Info(so.GetType());
            so.awoken = true;
            Call(so, info.Awake);
            if (!so.destroyed) Call(so, info.OnEnable);
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            switch (o)
            {
                case GameObject go:
                    if (go.IsLive) DeactivateTree(go);
                    go.transform.Unlink();
                    CallOnDestroy(go);
                    MarkDestroyed(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the game object instead.");
                    return;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.awoken) Deactivate(mb);
                        if (mb.awoken) Call(mb, mb.info.OnDestroy);
                    }
                    c.gameObject?.components.Remove(c);
                    c.destroyed = true;
                    break;
                case ScriptableObject so:
                    if (so.awoken)
                    {
                        ScriptInfo info = Info(so.GetType());
                        Call(so, info.OnDisable);
                        Call(so, info.OnDestroy);
                    }
                    so.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, mb.info.OnDestroy);
            foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
            // As the engine frees a destroyed object's native side: a reference kept to it holds no more of the scene.
            foreach (Transform child in go.transform.children.ToArray()) child.Unlink();
            go.components.RemoveAll(c => !(c is Transform));
        }
    }
}
