/*
 * Floats a structure built from rafts. Resize grows one box collider to enclose every listed raft
 * collider, lays a flat grid of points across its mid-height and divides a buoyant force among
 * them. The box and points change only when Resize runs, once from Awake and again whenever it is
 * called. FixedUpdate samples Ceto wave height under each point and applies lift and drag there,
 * with its own cap on the depth factor and horizontal drag shared across points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Ocean
{
    public class StructureBuoyancy : MonoBehaviour
    {
        public List<RaftBuoyancy> RaftBuoyancys = new List<RaftBuoyancy>();

        private const float WATER_DENSITY = 1000f;

        public float density = 500;

        public int slicesPerAxis = 3;

        public int voxelsLimit = 16;

        public float damper = 0.1f;

        public BoxCollider BuoyancyCollider => _bouyancyCollider;

        private float _voxelHalfHeight;

        [SerializeField]
        private BoxCollider _bouyancyCollider;

        private Vector3 _localArchimedesForce;

        private List<Vector3> _voxels = new List<Vector3>();

        private bool _isMeshCollider;

        [SerializeField] [PREFAB_PROCESSOR_GetComponent]
        private Rigidbody _rigidbody;


        private Ceto.WaveQuery _waveQuery;

        private void Awake()
        {
            // This replaces any serialized reference, so the rigidbody must sit on this
            // GameObject.
            _rigidbody = GetComponent<Rigidbody>();

            _waveQuery = new Ceto.WaveQuery(transform.position.x, transform.position.z);

            Resize();
        }

        public void Resize()
        {
            var loc = transform.position;
            var rot = transform.rotation;

            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;


            // The body is stopped and made kinematic while the transform is moved to the origin
            // and back.
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = true;

            // A zero-size box at the origin makes the starting bounds a single point at the
            // origin. The enclosing box therefore always includes the structure's pivot.
            _bouyancyCollider.center = Vector3.zero;
            _bouyancyCollider.size = Vector3.zero;

            var bounds = _bouyancyCollider.bounds;

            foreach (var rb in RaftBuoyancys)
            {
                bounds.Encapsulate(rb.Collider.bounds);
            }

            // With position and rotation zeroed, the world bounds are written straight back as the
            // local centre and size.
            _bouyancyCollider.center = bounds.center;
            _bouyancyCollider.size = bounds.size;
            bounds = _bouyancyCollider.bounds;

            // This is half the full box height, so the lift ramp spans the whole box.
            _voxelHalfHeight = bounds.size.y / 2;

            _voxels = SliceIntoVoxels();

            var boatMass = _rigidbody.mass / density;

            var archimedesForceMagnitude =
                WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * boatMass;
            _localArchimedesForce = new Vector3(0f, archimedesForceMagnitude, 0f) / _voxels.Count;

            transform.rotation = rot;
            transform.position = loc;

            // Toggling the GameObject off and on runs OnDisable and OnEnable on its components.
            // Gravity and physics resume only after that.
            gameObject.SetActive(false);
            gameObject.SetActive(true);

            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = false;

        }


        /// <summary>
        /// Builds one layer of slicesPerAxis by slicesPerAxis points at mid-height, 9 for the
        /// default of 3, stored in local space.
        /// </summary>
        private List<Vector3> SliceIntoVoxels()
        {
            var voxels =
                new List<Vector3>(slicesPerAxis * slicesPerAxis);
            var bounds = _bouyancyCollider.bounds;

            for (var x = 0; x < slicesPerAxis; x++)
            for (var z = 0; z < slicesPerAxis; z++)
            {
                var pX = bounds.min.x + bounds.size.x / slicesPerAxis * (.5f + x);
                var pZ = bounds.min.z + bounds.size.z / slicesPerAxis * (.5f + z);
                var pY = bounds.min.y + bounds.size.y * .5f;

                var p = transform.InverseTransformPoint(new Vector3(pX, pY, pZ));
                voxels.Add(p);
            }


            return voxels;
        }

        float GetWaterHeight(float x, float z)
        {
            _waveQuery.posX = x;
            _waveQuery.posZ = z;
            Ceto.Ocean.Instance.QueryWaves(_waveQuery);
            return _waveQuery.result.height;
        }


        private void FixedUpdate()
        {
            for (var i = 0; i < _voxels.Count; i++)
            {
                var voxel = _voxels[i];

                var wPos = transform.TransformPoint(voxel);

                var waterHeight = GetWaterHeight(wPos.x, wPos.z);

                if (wPos.y - _voxelHalfHeight >= waterHeight) continue;

                var diff = waterHeight - wPos.y;
                var forceFactor = diff / (2f * _voxelHalfHeight) + 0.5f;
                // Factors up to 7 pass unchanged. Above that, the factor becomes 7 / (mass / 40),
                // for example 0.7 for a mass of 400.
                if (forceFactor > 7f)
                    forceFactor = 7f / (_rigidbody.mass / 40);
                else if (forceFactor < 0f) forceFactor = 0f;

                var vel = _rigidbody.GetPointVelocity(wPos);
                var dragVec = -vel * damper * _rigidbody.mass;

                // Only horizontal drag is shared across points; vertical drag stays whole for each
                // point.
                dragVec.x = dragVec.x / _voxels.Count;
                dragVec.z = dragVec.z / _voxels.Count;

                var resultForce = dragVec + Mathf.Sqrt(forceFactor) *
                    _localArchimedesForce;

                _rigidbody.AddForceAtPosition(resultForce, wPos);
            }
        }
    }
}
