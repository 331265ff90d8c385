// Stand-in for UnityEngine's Rigidbody and joints (engine is absent): values are kept and forces change the velocity at once; each physics step adds gravity to a body that uses it and moves a body by its velocity, slowed by its drag, onto the colliders below (out of one it is inside); a spring joint's body follows its moves and is held up by it.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                if (value) constraints |= RigidbodyConstraints.FreezeRotation;
                else constraints &= ~RigidbodyConstraints.FreezeRotation;
            }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        // A spring joint on this body carries its connected body along by the same move (a stiff spring).
        public void MovePosition(Vector3 position)
        {
            Vector3 moved = position - transform.position;
            transform.position = position;
            foreach (SpringJoint joint in GetComponents<SpringJoint>())
                if (joint.connectedBody) joint.connectedBody.position += moved;
        }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        // A body that is not kinematic gains gravity each physics step, unless a spring joint holds it, and goes at its
        // velocity, slowed by its drag; one that the game steers by hand (not under the engine's gravity) stops where it
        // lands on a solid collider below (not its own), one under gravity where its fall crosses the top of one or rests on it,
        // or on the top of one that it was let go inside (pushed out; not a character's, where the hands let items go).
        internal static void Simulate(float dt)
        {
            var held = new System.Collections.Generic.HashSet<Rigidbody>();
            foreach (Object j in Engine.LiveObjects(typeof(SpringJoint))) held.Add(((SpringJoint)j).connectedBody);
            foreach (Object o in Engine.LiveObjects(typeof(Rigidbody)))
            {
                var b = (Rigidbody)o;
                if (b.isKinematic) continue;
                if (b.useGravity && !held.Contains(b)) b.velocity += Physics.gravity * dt;
                if (b.velocity == Vector3.zero) continue;
                b.velocity *= Mathf.Clamp01(1f - b.drag * dt);
                Vector3 start = b.position, target = start + b.velocity * dt;
                if (!b.useGravity || b.velocity.y < 0f)
                    foreach (RaycastHit hit in Physics.CastAll(new Vector3(target.x, start.y + 0.5f, target.z), Vector3.down, 0f, 0.5f + Mathf.Max(0f, start.y - target.y),
                        Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                    {
                        if (hit.collider.transform.IsChildOf(b.transform) || hit.point.y < target.y
                            || b.useGravity && hit.point.y > start.y + 0.01f && (hit.collider is CharacterController || !hit.collider.bounds.Contains(start))) continue;
                        target.y = hit.point.y;
                        b.velocity = Vector3.zero;
                    }
                b.position = target;
            }
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }

        // The velocity change one physics step of the force would give against that inertia (ForceMode semantics).
        private static Vector3 Change(Vector3 force, ForceMode mode, float inertia)
        {
            float m = inertia > 0f ? inertia : 1f;
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += Change(force, mode, mass);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) angularVelocity += Change(torque, mode, 1f);   // unit inertia: no inertia tensor here
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Pushes away from the explosion (lowered by upwardsModifier), fading linearly to zero at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 offset = worldCenterOfMass - from;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = distance > 0f ? offset / distance : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = new Vector3(1f, 0f, 0f);
        public bool autoConfigureConnectedAnchor = true;
        public bool enableCollision;
        public float breakForce = Mathf.Infinity;
        public float breakTorque = Mathf.Infinity;
    }

    public class FixedJoint : Joint { }

    public class SpringJoint : Joint { }
}
