/*
 * Interactive object that is placed in the world from a ghost preview. Awake takes the ghost
 * object's renderer and mesh, reading the mesh from the skinned mesh when the renderer is a
 * SkinnedMeshRenderer and otherwise from the MeshFilter. Placing runs the ghost's pose through the
 * placement modifiers in order, writes the result back to the ghost, and reports whether the
 * connector's checks accept it. Toggling physics frees or freezes the rigidbody's position and
 * rotation.
 */
using UnityEngine;
using Prinelix.Rendering;

namespace Prinelix.Crafting
{
    public class ConstructionObject : InteractiveObject, ICraftable
    {
        #region Constants
        #endregion

        #region Statics
        #endregion

        #region Fields

        [SerializeField] private GhostCollider.ColliderType _colliderType;

        [SerializeField] private GameObject     _ghostObject;
        
        private Mesh                            _ghostMesh;
        private Renderer                        _ghostRenderer;

        [SerializeField] private GameObject     _ghostColliders;
        [SerializeField] private float          _placingDistance = 4f;

        [SerializeField] private bool           _canPlace;
        
        [SerializeField, PREFAB_PROCESSOR_GetComponents] 
        private PlacementModifier[]             _placementModifiers;
        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private Connector                       _myConnector;
        #endregion

        #region Properties

        public GhostCollider.ColliderType       ColliderType { get { return _colliderType; } }
        public Mesh                             GhostMesh { get { return _ghostMesh; } }
        public Renderer                         GhostRenderer { get { return _ghostRenderer; } }
        
        /// <summary>
        /// With no ghost colliders assigned, the object itself is used and kept as the ghost
        /// colliders from then on.
        /// </summary>
        public GameObject                       GhostColliders
        {
            get
            {
                if (!_ghostColliders)
                {
                    _ghostColliders = gameObject;
                }
                return _ghostColliders;
            }
        }

        public float                            PlacingDistance { get { return _placingDistance; } }

        public bool                             CanPlace { get { return _canPlace; } set { _canPlace = value; } }
		#endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            _ghostRenderer = _ghostObject.GetComponent<Renderer>();

            SkinnedMeshRenderer skinned = _ghostRenderer as SkinnedMeshRenderer;
            _ghostMesh = (skinned ? skinned.sharedMesh : _ghostObject.GetComponent<MeshFilter>().sharedMesh);
        }
        
        public bool Placing(Transform ghost, Ray ray)
        {
            Placement placement = new Placement();
            placement.Position = ghost.position;
            placement.Rotation = ghost.rotation;
            // Each modifier receives the previous modifier's output, so the order of the array
            // decides the final pose.
            foreach (var placementModifier in _placementModifiers)
            {
                placement = placementModifier.Modify(placement);
            }
            ghost.position = placement.Position;
            ghost.rotation = placement.Rotation;

            // Without a connector the placement is accepted. Otherwise the checks run in order,
            // and the first failing check stops the loop and makes the result false.
            bool connectorCheck = true;
			if (_myConnector)
			{
    			for (int i = 0; i < _myConnector.Checks.Count; ++i)
    			{
    			    ConnectorCheck check = _myConnector.Checks[i];
    			    connectorCheck = check.Check(placement, null);
    			    if (!connectorCheck)
    			    {
    			        break;
    			    }
    			}
			}

            return connectorCheck;
        }

        public virtual void Place()
        {
        }

        public virtual bool CheckProximity(Transform ghost)
        {
            return false;
        }

        public override void EnablePhysics()
        {
            base.EnablePhysics();

            if(rigidbody)
            {
                rigidbody.constraints = RigidbodyConstraints.None;
            }
        }

        public override void DisablePhysics()
        {
            base.DisablePhysics();

            if (rigidbody)
            {
                // Freezing position and rotation holds the rigidbody still; EnablePhysics clears
                // these constraints again.
                rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
            }
        }

        public void SetRigidBodyMass ( float mass)
        {
            if (rigidbody)
            {
               rigidbody.mass = mass;
            }
        }

        public float GetRigidBodyMass ( )
        {
            if (rigidbody)
            {
                return rigidbody.mass;
            }
            // Zero is returned when there is no rigidbody.
            return 0;
        }
        #endregion Interface Methods

        #region Constructors
        #endregion
    }
}
