// Stand-in for the engine's trigger events (engine is absent): each physics step, where an enabled trigger collider's world bounds meet another
// enabled collider's (one of the two with a Rigidbody or a CharacterController, not parts of one body, layers not ignored), the scripts of both
// objects get OnTriggerEnter, OnTriggerStay each step, and OnTriggerExit when they part; a pair whose collider is disabled or gone is dropped silently.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Triggers
    {
        static readonly string[] messages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static bool Listens(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                foreach (string name in messages)
                    if (Lifecycle.FindMethod(b.GetType(), name, true) != null) return true;
            return false;
        }

        // Only pairs where a script listens are looked at: a listening trigger against every collider, any trigger against listening colliders.
        internal static void Step()
        {
            var all = new List<Collider>();
            var heard = new List<Collider>();
            var listening = new Dictionary<GameObject, bool>();
            foreach (Object o in Engine.LiveObjects(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!c.enabled) continue;
                all.Add(c);
                if (!listening.TryGetValue(c.gameObject, out bool l)) listening[c.gameObject] = l = Listens(c.gameObject);
                if (l) heard.Add(c);
            }
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider t in all)
            {
                if (!t.isTrigger) continue;
                t.WorldBox(out Vector3 tMin, out Vector3 tMax);
                foreach (Collider c in listening[t.gameObject] ? all : heard)
                {
                    if (c == t || c.gameObject == t.gameObject || now.Contains((c, t)) || now.Contains((t, c)) || Physics.CollisionIgnored(t, c)) continue;
                    c.WorldBox(out Vector3 min, out Vector3 max);
                    if (min.x > tMax.x || max.x < tMin.x || min.y > tMax.y || max.y < tMin.y || min.z > tMax.z || max.z < tMin.z) continue;
                    Rigidbody a = t.attachedRigidbody, b = c.attachedRigidbody;
                    if ((a == null && b == null && !(t is CharacterController) && !(c is CharacterController)) || (a != null && a == b)) continue;
                    var pair = touching.Contains((c, t)) ? (c, t) : (t, c);
                    now.Add(pair);
                    string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(t, c, message);
                    Send(c, t, message);
                }
            }
            foreach (var pair in touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item1.enabled && pair.Item1.gameObject.IsLive && pair.Item2 && pair.Item2.enabled && pair.Item2.gameObject.IsLive)
                {
                    Send(pair.Item1, pair.Item2, "OnTriggerExit");
                    Send(pair.Item2, pair.Item1, "OnTriggerExit");
                }
            touching = now;
        }

        static void Send(Collider self, Collider other, string name)
        {
            foreach (MonoBehaviour b in self.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Lifecycle.FindMethod(b.GetType(), name, true);
                if (m == null || !self) continue;
                try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new object[] { other } : null, null); }
                catch (Exception e) { Debug.LogException(e, b); }
            }
        }
    }
}
