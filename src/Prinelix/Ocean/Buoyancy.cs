/*
 * Floats a rigidbody on the Ceto ocean by sampling wave height at points inside its collider.
 * Start slices the collider bounds into a grid of local-space points, merges the nearest ones down
 * to voxelsLimit and splits one buoyant force evenly among them. Each FixedUpdate queries the
 * water height under every point through one reused WaveQuery, then applies a depth-scaled share
 * of that force plus velocity drag at that point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Ocean
{
    public class Buoyancy : MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent] [SerializeField]
        private Rigidbody _rigidbody;

        [SerializeField] private Collider _bouyancyCollider;

        private const float WATER_DENSITY = 1000f;

        public float density = 500;

        public int slicesPerAxis = 2;

        public int voxelsLimit = 16;

        public float damper = 0.1f;

        private float _voxelHalfHeight;

        private Vector3 _localArchimedesForce;

        private List<Vector3> _voxels;

        private bool _isMeshCollider;

        private Ceto.WaveQuery _waveQuery;

        private void Start()
        {
            _waveQuery = new Ceto.WaveQuery(transform.position.x, transform.position.z);

            var rot = transform.rotation;
            var loc = transform.position;

            // With position and rotation zeroed, the world bounds match the local axes. Grid
            // points are stored in local space, and the transform is restored after slicing.
            transform.rotation = Quaternion.identity;
            transform.position = Vector3.zero;

            if (!_bouyancyCollider)
                _bouyancyCollider = GetComponent<Collider>();

            var bounds = _bouyancyCollider.bounds;
            if (bounds.size.x < bounds.size.y)
                _voxelHalfHeight = bounds.size.x;
            else _voxelHalfHeight = bounds.size.y;

            if (bounds.size.z < _voxelHalfHeight) _voxelHalfHeight = bounds.size.z;

            // This is half the thickness of one slice along the thinnest axis. A 4×2×6 box with
            // two slices gives 2 / 4 = 0.5.
            _voxelHalfHeight /= 2 * slicesPerAxis;


            _rigidbody.centerOfMass = new Vector3(0.0F, -bounds.extents.y * 0, 0.0F) +
                                      transform.InverseTransformPoint(bounds.center);

            _voxels = SliceIntoVoxels();

            transform.rotation = rot;
            transform.position = loc;

            // This is the volume displaced at full submersion: mass 1000 and density 500 give 2.
            var boatMass = _rigidbody.mass / density;

            WeldPoints(_voxels, voxelsLimit);

            var archimedesForceMagnitude =
                WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * boatMass;
            // The total lift of 1000 × 9.81 × 2 ≈ 19620 is split per point, about 2452 each for 8
            // points. The count is taken after welding, so this must follow WeldPoints.
            _localArchimedesForce = new Vector3(0f, archimedesForceMagnitude, 0f) / _voxels.Count;
        }


        private List<Vector3> SliceIntoVoxels()
        {
            var voxels =
                new List<Vector3>(slicesPerAxis * slicesPerAxis * slicesPerAxis);
            var bounds = _bouyancyCollider.bounds;

            for (var x = 0; x < slicesPerAxis; x++)
            for (var y = 0; y < slicesPerAxis; y++)
            for (var z = 0; z < slicesPerAxis; z++)
            {
                var pX = bounds.min.x + bounds.size.x / slicesPerAxis * (.5f + x);
                var pY = bounds.min.y + bounds.size.y / slicesPerAxis * (.5f + y);
                var pZ = bounds.min.z + bounds.size.z / slicesPerAxis * (.5f + z);

                var p = transform.InverseTransformPoint(new Vector3(pX, pY, pZ));
                voxels.Add(p);
            }

            return voxels;
        }

        /// <summary>
        /// Pairwise search for the nearest pair. Because j always starts after i, secondIndex is
        /// greater than firstIndex.
        /// </summary>
        private static void FindClosestPoints(IList<Vector3> list, out int firstIndex,
            out int secondIndex)
        {
            var minMagnitude = float.MaxValue;
            var maxMagnitude = float.MinValue;

            firstIndex = 0;
            secondIndex = 1;

            for (var i = 0; i < list.Count - 1; i++)
            for (var j = i + 1; j < list.Count; j++)
            {
                var distance = Vector3.Distance(list[i], list[j]);

                if (distance < minMagnitude)
                {
                    minMagnitude = distance;
                    firstIndex = i;
                    secondIndex = j;
                }

                if (distance > maxMagnitude) maxMagnitude = distance;
            }
        }

        /// <summary>
        /// Merges the nearest pair into its midpoint until targetCount points remain. For example,
        /// 27 points with a limit of 16 take 11 passes, each a full pairwise search.
        /// </summary>
        private static void WeldPoints(IList<Vector3> list, int targetCount)
        {
            //computing distances for all points is a heavy operation and performed only once thus it was possible to make an optimized version that will handle much more points
            if (list.Count <= 2 || targetCount < 2) return;

            while (list.Count > targetCount)
            {
                int firstIndex, secondIndex;
                FindClosestPoints(list, out firstIndex, out secondIndex);
                var newPoint = (list[firstIndex] + list[secondIndex]) * 0.5f;
                // The higher index is removed first, so firstIndex still names the same element.
                list.RemoveAt(secondIndex);
                list.RemoveAt(firstIndex);
                list.Add(newPoint);
            }
        }

        private void FixedUpdate()
        {
            for (var i = 0; i < _voxels.Count; i++)
            {
                var voxel = _voxels[i];

                var wPos = transform.TransformPoint(voxel);
                _waveQuery.posX = wPos.x;
                _waveQuery.posZ = wPos.z;
                // The single query object is reused for every point, so its position is
                // overwritten before each query and its result is read right after.
                Ceto.Ocean.Instance.QueryWaves(_waveQuery);
                var waterHeight = _waveQuery.result.height;

                // Points whose lowest extent is at or above the water get no lift and no drag.
                if (wPos.y - _voxelHalfHeight >= waterHeight) continue;

                var diff = waterHeight - wPos.y;
                // Depth across one slice is mapped to 0..1. With the bottom at the surface the
                // factor is 0, with the centre there it is 0.5, and with the top there it is 1;
                // deeper points clamp to 1.
                var forceFactor = diff / (2f * _voxelHalfHeight) + 0.5f;
                if (forceFactor > 1f) forceFactor = 1f;
                else if (forceFactor < 0f) forceFactor = 0f;

                var vel = _rigidbody.GetPointVelocity(wPos);
                var dragVec = -vel * damper * _rigidbody.mass;

                // The square root raises partial depth, so a factor of 0.25 yields half the
                // per-point lift.
                var resultForce = dragVec + Mathf.Sqrt(forceFactor) * _localArchimedesForce;
                _rigidbody.AddForceAtPosition(resultForce, wPos);
            }
        }
    }
}
