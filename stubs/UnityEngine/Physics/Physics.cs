// Stand-in for UnityEngine's Physics queries (engine is absent): rays and spheres are tested against the enabled colliders' world bounds and layers; no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum CollisionFlags { None = 0, Below = 4 }

    public struct RaycastHit
    {
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return _collider; } }
        public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        /// <summary>
        /// Never assigned, so it is always Vector3.zero in this stub, unlike Unity, which reports
        /// the relative velocity of the two colliders at contact.
        /// </summary>
        public Vector3 relativeVelocity { get; }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(RaycastHit hit, Vector3 motion)
        {
            normal = hit.normal;
            moveDirection = motion.normalized;
        }

        public Vector3 normal { get; }
        public Vector3 moveDirection { get; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        private static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);
        private static readonly HashSet<int> _ignoredLayerPairs = new HashSet<int>();
        private static readonly HashSet<(Collider, Collider)> _ignoredPairs = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get { return _gravity; } set { _gravity = value; } }
        public static bool queriesHitTriggers = true;

        // ---- rays ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // Every hit along the ray, in no particular order (as Unity).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        // ---- sphere sweeps ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // The obsolete overload without hit output.
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        // ---- overlaps ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (Candidate(c, layerMask, queryTriggerInteraction) && c.SqrDistance(position) <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (Candidate(c, layerMask, queryTriggerInteraction) && c.SqrDistance(position) <= radius * radius) return true;
            }
            return false;
        }

        // ---- collision filters (honoured by CharacterController.Move) ----
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore)
            {
                _ignoredPairs.Add((collider1, collider2));
                _ignoredPairs.Add((collider2, collider1));
            }
            else
            {
                _ignoredPairs.Remove((collider1, collider2));
                _ignoredPairs.Remove((collider2, collider1));
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            // Layer numbers outside 0 to 31 are stored here without complaint, while Unity rejects
            // them with an error.
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) _ignoredLayerPairs.Add(key); else _ignoredLayerPairs.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return _ignoredLayerPairs.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        internal static bool CollisionIgnored(Collider a, Collider b)
        {
            return _ignoredPairs.Contains((a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        // ---- shared query core ----
        private static bool Candidate(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) return false;
            if (!c.isTrigger) return true;
            return query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
        }

        internal static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f) return hits;
            Vector3 dir = direction.normalized;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                Vector3 normal;
                if (Candidate(c, layerMask, query) && c.Cast(origin, dir, radius, maxDistance, out distance, out normal))
                    hits.Add(new RaycastHit(c, origin + dir * distance - normal * radius, normal, distance));
            }
            return hits;
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo)
        {
            return Nearest(CastAll(origin, direction, radius, maxDistance, layerMask, query), out hitInfo);
        }

        internal static bool Nearest(List<RaycastHit> hits, out RaycastHit nearest)
        {
            nearest = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in hits)
            {
                if (!found || hit.distance < nearest.distance) nearest = hit;
                found = true;
            }
            return found;
        }

        internal static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        // Slab test of a ray against an axis-aligned box. A ray that starts inside does not hit it (as Unity).
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(origin, i), d = Axis(dir, i), lo = Axis(min, i), hi = Axis(max, i);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (Math.Min(t1, t2) > enter) { enter = Math.Min(t1, t2); enterAxis = i; }
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit) return false;
            }
            if (enterAxis < 0 || enter < 0f || enter > maxDistance) return false;
            distance = enter;
            float s = Axis(dir, enterAxis) > 0f ? -1f : 1f;
            normal = new Vector3(enterAxis == 0 ? s : 0f, enterAxis == 1 ? s : 0f, enterAxis == 2 ? s : 0f);
            return true;
        }

        internal static float SqrDistance(Vector3 min, Vector3 max, Vector3 p)
        {
            float sum = 0f;
            for (int i = 0; i < 3; i++)
            {
                float v = Axis(p, i), d = Math.Max(Math.Max(Axis(min, i) - v, 0f), v - Axis(max, i));
                sum += d * d;
            }
            return sum;
        }
    }
}
