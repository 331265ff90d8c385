using UnityEngine;

namespace Prinelix.Ocean
{
    /// <summary>
    /// Controls the Buoyancy of a raft.
    /// </summary>
    public class RaftBuoyancy : MonoBehaviour 
    {
        #region Variables
        /// <summary>
        /// Filled in Awake from this GameObject, so Rigidbody is null before then or when none is
        /// attached.
        /// </summary>
        private Rigidbody _rigidbody = null;

        /// <summary>
        /// Set in the inspector; the properties below give read-only access to it.
        /// </summary>
        [SerializeField]
        private BoxCollider _collider = null;

        [SerializeField]
        private float _density = 0f;

        [SerializeField]
        private Vector2 _voxelPerAxisIncrease = Vector2.zero;
        #endregion

        #region Properties

        public Rigidbody Rigidbody {  get { return _rigidbody; } }

        public BoxCollider Collider {  get { return _collider; } }

        public float Density {  get { return _density; } }

        public Vector2 VoxelPerAxisIncrease {  get { return _voxelPerAxisIncrease; } }

        #endregion
        #region Monobehaviour Methods

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }

        #endregion
    }
}
