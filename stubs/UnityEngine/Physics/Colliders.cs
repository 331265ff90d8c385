// Stand-in for UnityEngine's Collider family and CharacterController (engine is absent): shapes give world bounds; Move moves the transform and finds the ground.
using System.Reflection;

namespace UnityEngine
{
    // Unity's class; the project's own global enum of the same name is a different type.
    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                WorldBox(out min, out max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The shape's box in local space (centre and size); a bare Collider has none.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        // The local box carried through the transform (rotation and scale), as an axis-aligned world box.
        internal virtual void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 center, size;
            LocalBox(out center, out size);
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 c = m.MultiplyPoint3x4(center);
            Vector3 ax = m.MultiplyVector(new Vector3(size.x * 0.5f, 0f, 0f));
            Vector3 ay = m.MultiplyVector(new Vector3(0f, size.y * 0.5f, 0f));
            Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, size.z * 0.5f));
            Vector3 e = new Vector3(
                System.Math.Abs(ax.x) + System.Math.Abs(ay.x) + System.Math.Abs(az.x),
                System.Math.Abs(ax.y) + System.Math.Abs(ay.y) + System.Math.Abs(az.y),
                System.Math.Abs(ax.z) + System.Math.Abs(ay.z) + System.Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }

        // Sweeps a sphere of the radius (0 for a ray) along dir against the world box.
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 min, max, r = new Vector3(radius, radius, radius);
            WorldBox(out min, out max);
            return Physics.RayBox(origin, dir, min - r, max + r, maxDistance, out distance, out normal);
        }

        internal virtual float SqrDistance(Vector3 point)
        {
            Vector3 min, max;
            WorldBox(out min, out max);
            return Physics.SqrDistance(min, max, point);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(radius * 2f, radius * 2f, radius * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1; // 0 = X, 1 = Y, 2 = Z

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f, h = System.Math.Max(height, d);
            s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        [SerializeField] private Mesh _sharedMesh;

        // Defaults to the MeshFilter's mesh, as Unity assigns it when the collider is added.
        public Mesh sharedMesh
        {
            get
            {
                if (_sharedMesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    if (filter) return filter.sharedMesh;
                }
                return _sharedMesh;
            }
        }

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            Mesh mesh = sharedMesh;
            c = mesh ? mesh.bounds.center : Vector3.zero;
            s = mesh ? mesh.bounds.size : Vector3.zero;
        }
    }

    // An upright capsule that moves only through Move: no dynamics, but it lands on colliders below it.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;

        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f;
            s = new Vector3(d, System.Math.Max(height, d), d);
        }

        // Moves the transform by motion. When moving down it probes for the nearest solid collider below
        // (not its own hierarchy, not ignored pairs or layers); landing stops the fall on it and reports Below.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 start = transform.position;
            Vector3 target = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            RaycastHit ground = default(RaycastHit);

            if (motion.y <= 0f)
            {
                float halfHeight = System.Math.Max(height * 0.5f, radius);
                Vector3 probeOrigin = new Vector3(target.x, start.y + center.y, target.z);
                float reach = halfHeight + skinWidth - motion.y;
                bool found = false;
                foreach (RaycastHit hit in Physics.CastAll(probeOrigin, Vector3.down, 0f, reach, Physics.AllLayers, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.transform.IsChildOf(transform) || Physics.CollisionIgnored(this, hit.collider)) continue;
                    if (!found || hit.distance < ground.distance) ground = hit;
                    found = true;
                }
                if (found)
                {
                    target.y = System.Math.Max(target.y, ground.point.y - (center.y - halfHeight));
                    flags |= CollisionFlags.Below;
                }
            }

            transform.position = target;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = Time.deltaTime > 0f ? (target - start) / Time.deltaTime : Vector3.zero;
            if (isGrounded) SendHit(new ControllerColliderHit(ground, motion));
            return flags;
        }

        // Calls OnControllerColliderHit(ControllerColliderHit) on the enabled scripts of this object.
        private void SendHit(ControllerColliderHit hit)
        {
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                if (!script.enabled) continue;
                MethodInfo method = script.GetType().GetMethod("OnControllerColliderHit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(ControllerColliderHit) }, null);
                if (method != null) method.Invoke(script, new object[] { hit });
            }
        }
    }
}
