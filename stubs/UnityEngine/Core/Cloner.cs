// Stand-in for Unity's Instantiate (engine is absent): a deep clone of the hierarchy that copies the fields Unity
// would serialize and remaps references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = original.ShallowCopy();
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) { so.awoken = false; Lifecycle.AwakeScriptable(so); }
                return copy;
            }
            GameObject root = CloneTree(srcRoot, map);
            root.SetActive(false);   // nothing wakes until every field is copied
            root.name = srcRoot.name + "(Clone)";
            Transform src = srcRoot.transform, dst = root.transform;
            dst.localPosition = position ?? src.position;
            dst.localRotation = rotation ?? src.rotation;
            dst.localScale = src.localScale;
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (!(pair.Key is Component c) || c is Transform) continue;
                CopyFields(c, (Object)pair.Value, map);
                if (c is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            root.SetActive(srcRoot.activeSelf);   // Awake and OnEnable now, Start on the next frame
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
                if (!child.gameObject.activeSelf) cc.SetActive(false);
            }
            return go;
        }

        // Fields below the engine's base classes: all of them on stand-in types (their state is what Unity keeps
        // natively); on game types, those Unity serializes, plus any public/[SerializeField] field on FullInspector behaviours.
        static void CopyFields(Object src, Object dst, Dictionary<object, object> map)
        {
            bool fullInspector = IsFullInspector(src.GetType());
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool all = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsNotSerialized) continue;
                    if (!all)
                    {
                        if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                        if (!IsSerializable(f.FieldType, true) && !fullInspector) continue;
                    }
                    // A null field of a [Serializable] class stays null in the clone here, whereas
                    // Unity's serializer gives it a new instance.
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
        }

        static bool IsFullInspector(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "FullInspector" && t.Name.StartsWith("BaseBehavior")) return true;
            return false;
        }

        // Unity's rule: primitives, enums, strings, Objects, engine value types, [Serializable] game types, and
        // one level of arrays / List<T> of those.
        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.Assembly == EngineAssembly) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsInterface && !t.IsAbstract && !IsSystem(t);
        }

        static bool IsSystem(Type t) { return t.Namespace != null && t.Namespace.StartsWith("System"); }

        // Objects are remapped into the clone; collections and serializable classes are copied deeply; anything
        // else (delegates, system classes, non-serializable classes) is shared.
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (Plain(t) || v is Delegate || depth > 10) return v;
            if (v is Array a)
            {
                Type e = t.GetElementType();
                if (a.Rank != 1 || Plain(e)) return a.Clone();
                Array r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v;
                var r = (IList)Activator.CreateInstance(t, l.Count);
                foreach (object e in l) r.Add(CopyValue(e, map, depth + 1));
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) return Activator.CreateInstance(t, v);
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) r[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return r;
            }
            bool engine = t.Assembly == EngineAssembly;
            if (IsSystem(t) || !(engine || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            // The copy takes the value's runtime type, so a derived instance stays derived;
            // Unity's field serialization rebuilds it as the field's declared type.
            object copy = t.IsValueType ? v : CreateBlank(t);   // a boxed struct from GetValue is already a copy
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    if (!engine && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType, true)))
                        continue;   // left as the constructor made it, as Unity does
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
            return copy;
        }

        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        // Copied by assignment: primitives, enums, strings and structs holding only such values.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (!t.IsValueType) return false;
            if (plain.TryGetValue(t, out bool p)) return p;
            p = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!Plain(f.FieldType)) p = false;
            plain[t] = p;
            return p;
        }

        static object CreateBlank(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
