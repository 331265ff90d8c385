/*
 * Base behaviour for a buildable piece: placement preview, attachment, structure membership,
 * removal and persistence. On each call, Placing runs the PlacementModifier chain on the ghost
 * pose and sphere-casts for a target Connector. It then either snaps through the piece's own
 * attaching connector or runs only that connector's checks. Place refreshes neighbouring
 * connectors and its own, then CheckStructure joins the snapped connector's structure or creates a
 * new one. Destroy gathers neighbouring connectors before dismantling so it can refresh them
 * afterwards, and Save and Load store each child connector under an index key.
 */
#region Using

using System;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using FullInspector;
using Smooth.Slinq;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace Prinelix.Crafting
{
    public class Constructing : BaseObject, IConstructable
    {
        #region Constants

        public const float UNIT_WIDTH = 0.3f;
        public const float ONE_UNIT = 3f;
        public const float ONE_HALF_UNIT = 1.5f;
        public const float CONNECTOR_PANEL_DIAMTER = 0.6f;
        public const float CONNECTOR_FOUNDATION_DIAMETER = 1.2f;
        /// <summary>
        /// Smallest move, in world units, that lets CheckPlacement accept a new snapped pose.
        /// </summary>
        public const float SNAPPING_THRESHOLD = 0.2f;
        /// <summary>
        /// Radius of the sphere cast that Placing uses to find a target connector.
        /// </summary>
        public const float SPHERECAST_RADIUS = 0.3f;

        #endregion

        #region Fields

        [SerializeField]
        private GhostCollider.ColliderType _colliderType;

        [SerializeField]
        private GameObject _gib;

        [SerializeField]
        private GameObject _structurePrefab;

        [SerializeField]
        private float _placingDistance = 4f;

        /// <summary>
        /// Every child Connector except _myConnector, filled in Awake; these are the points other
        /// pieces attach to.
        /// </summary>
        [SerializeField]
        private Connector[] _myConnectors;

        /// <summary>
        /// Target connector from the last successful Placing call; CheckStructure uses it to pick
        /// the structure to join.
        /// </summary>
        private Connector _snappedConnector;

        /// <summary>
        /// Starting result of Placing, before any connector logic runs.
        /// </summary>
        [SerializeField]
        private bool _canPlace;

        [SerializeField]
        private GameObject _ghostObject;

        private Mesh _ghostMesh;
        private Renderer _ghostRenderer;

        private Construction_STRUCTURE _structure;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Connector _myConnector;

        [Space]
        [InspectorHeader("Proximity Checking")]
        [SerializeField]
        private IConstructingProximityCheck _proximityCheck;

        private float _proximityDistance = 4.5f;

        [PREFAB_PROCESSOR_GetComponents]
        [SerializeField]
        private PlacementModifier[] _placementModifiers;

        [SerializeField]
        private LayerMask _connectorLayerMask;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Selecting _selecting;

        /// <summary>
        /// Last accepted snapped pose; CheckPlacement changes and returns this one instance.
        /// </summary>
        private Placement _previousPlacement = new Placement();

        [HideInInspector]
        public Vector3 Pos;

        [HideInInspector]
        public Quaternion Rot;

        #endregion

        #region Properties

        public GhostCollider.ColliderType ColliderType
        {
            get { return _colliderType; }
        }

        protected GameObject StructurePrefab
        {
            get { return _structurePrefab; }
        }

        public Connector[] MyConnectors
        {
            get { return _myConnectors; }
        }

        public Connector SnappedConnector
        {
            get { return _snappedConnector; }
            set { _snappedConnector = value; }
        }

        /// <summary>
        /// Counts wall connectors that can change state and are currently occupied by another
        /// piece.
        /// </summary>
        public int Walls
        {
            get
            {
                return _myConnectors
                    .Slinq()
                    .Where(c => c.Type == ConnectorType.WALL && c.CanSet && !c.IsValid)
                    .Count();
            }
        }

        public bool CanPlace
        {
            get { return _canPlace; }
            set { _canPlace = value; }
        }

        public float PlacingDistance
        {
            get { return _placingDistance; }
        }

        protected float ProximityDistance
        {
            get { return _proximityDistance; }
            set { _proximityDistance = value; }
        }

        public Mesh GhostMesh
        {
            get { return _ghostMesh; }
        }

        public Renderer GhostRenderer
        {
            get { return _ghostRenderer; }
        }

        public Construction_STRUCTURE Structure
        {
            get { return _structure; }
            set
            {
                _structure = value;
                // Parenting is only allowed while the piece has no structure.
                CanParent = _structure == null;
            }
        }

        protected Connector MyConnector
        {
            get { return _myConnector; }
        }

        protected LayerMask ConnectorLayerMask
        {
            get { return _connectorLayerMask; }
        }

        public Selecting Selecting
        {
            get { return _selecting; }
        }

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();
            // Includes inactive children and drops the attaching connector, so the array follows
            // hierarchy order; Save and Load pair entries by that order.
            _myConnectors = GetComponentsInChildren<Connector>(true).Where(
                c => c != _myConnector)
                .ToArray();
            // Falls back to the default proximity rule when none was serialized.
            _proximityCheck = _proximityCheck ?? new DefaultConstructingProximityCheck();
            // _ghostObject must be assigned and must carry a MeshFilter and a Renderer.
            _ghostMesh = _ghostObject.GetComponent<MeshFilter>().sharedMesh;
            _ghostRenderer = _ghostObject.GetComponent<Renderer>();
        }

        #endregion

        #region IConstructable

        public virtual bool Placing(Transform ghost, Ray ray)
        {
            // Cleared on each call so a stale target does not survive a call that finds none.
            _snappedConnector = null;

            // This is a "placement" which is our position and rotation. This is what we use to position our ghost. We make it once here.
            // Putting this here is most efficient because we can preach DRY by having it available for all our checks.
            Placement placement = new Placement
            {
                Position = ghost.position,
                Rotation = ghost.rotation
            };

            // Handle any stackable modifications to our placement ahead of checking it
            for (int i = 0; i < _placementModifiers.Length; i++)
            {
                var placementModifier = _placementModifiers[i];
                // Modifiers run in component order, and each one receives the previous one's
                // output.
                placement = placementModifier.Modify(placement);
            }

            // Update the position according to our modifications
            ghost.position = placement.Position;
            ghost.rotation = placement.Rotation;

            // Our base check is only if we can place here (could turn off only to allow for more checks on descendants) such as connections
            var result = _canPlace;

            // Find a connector along the ray
            var connector = PrinelixPhysics.GetComponentSphereCast<Connector>(ray, SPHERECAST_RADIUS, PlacingDistance, _connectorLayerMask.value);

            // Did we found one?
            if (connector)
            {
                // Check if we can connect. If we can we get the new placement, if we cannot we don't even need to
                result = _myConnector.ConnectTo(connector, placement);

                // On success, ConnectTo has already moved the placement onto the target; a
                // rejected connection makes the result false even when _canPlace is true.
                if (result)
                {
                    // Check our modifiers again AFTER connecting to a connector modifier
                    placement = CheckPlacement(placement);

                    // Remembered so that Place, through CheckStructure, can join the target's
                    // structure.
                    _snappedConnector = connector;
                }

                // Update the position according to the new placement
                ghost.position = placement.Position;
                // The ghost is updated even when the connection failed, and in that case placement
                // still holds the modified pose.
                ghost.rotation = placement.Rotation;
            }
            else
            {
                // Others checks
                for (int i = 0; i < _myConnector.Checks.Count; i++)
                {
                    var check = _myConnector.Checks[i];
                    // Checks get a null connector here, so ConnectorCheck_FoundationBelow, for
                    // one, fails. Each answer replaces the running result, the loop stops at the
                    // first false, and with no checks _canPlace stands.
                    result = check.Check(placement, null);
                    if (!result) break;
                }
            }

            return result;
        }
        
        public virtual void Place()
        {
            // Refresh our surrounding connectors
            var componentsInBounds = PrinelixPhysics.GetComponentsInBounds<Connector>(GetComponents<Collider>(), _connectorLayerMask);
            // Neighbouring connectors that overlap this piece's colliders are refreshed first, so
            // they now count this piece and become occupied.
            for (int i = 0; i < componentsInBounds.Count; i++)
            {
                var c = componentsInBounds[i];
                c.Refresh();
            }

            // Refresh our connectors
            for (int i = 0; i < _myConnectors.Length; i++)
            {
                // Next come the piece's own connectors, so each one records what it now touches.
                var c = _myConnectors[i];
                c.Refresh();
            }

            // Relies on _snappedConnector from the last Placing call.
            CheckStructure();
        }

        public bool CheckProximity(Transform ghost)
        {
            return _proximityCheck.CheckProximity(this, ghost, _proximityDistance);
        }

        #endregion

        #region Public: Methods

        public virtual void CheckStructure()
        {
            if (_snappedConnector)
            {
                Structure = _snappedConnector.Constructing.Structure;
            }
            else
            {
                // With no target, a new structure is created at this piece's pose and layer, under
                // the world's save container.
                var structurePrefab = UnityEngine.Object.Instantiate(StructurePrefab);
                structurePrefab.transform.parent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
                Structure = structurePrefab.GetComponent<Construction_STRUCTURE>();
                Structure.transform.position = transform.position;
                Structure.transform.rotation = transform.rotation;
                Structure.gameObject.layer = gameObject.layer;
            }

            // Detached, then handed to Parent with the structure's transform as TransformParent;
            // the scale is reset to one afterwards.
            this.transform.parent = null;
            TransformParent = Structure.transform;
            Parent();
            transform.localScale = Vector3.one;

            Structure.AddConstruction(this);
        }

        protected virtual Placement CheckPlacement(Placement placement)
        {
            // Works as a dead zone: a new pose is taken only when it lies more than 0.2 units from
            // the stored one, e.g. a 0.1 shift keeps the old pose while a 0.25 shift replaces it.
            if ((_previousPlacement.Position - placement.Position).magnitude > SNAPPING_THRESHOLD)
            {
                _previousPlacement.Position = placement.Position;
                _previousPlacement.Rotation = placement.Rotation;
            }

            return _previousPlacement;
        }

        public virtual void Dismantle()
        {
            // Check for projectiles in our children
            transform.CheckForProjectilesInChildren();

            gameObject.SetActive(false);
            // Deactivated before it is destroyed; the gib prefab, if any, spawns at the piece's
            // last pose.
            BravaNia.Destroy(this.gameObject);

            if (_gib)
                Instantiate(_gib, transform.position, transform.rotation);
        }

        public override void Destroy()
        {
            // Gathered before Dismantle deactivates the object, while its colliders still define
            // the search bounds.
            var componentsInBounds = PrinelixPhysics.GetComponentsInBounds<Connector>(GetComponents<Collider>(), _connectorLayerMask);

            Dismantle();

            for (int i = 0; i < componentsInBounds.Count; i++)
            {
                var c = componentsInBounds[i];
                // Refreshed after removal so those connectors can become free again.
                c.Refresh();
            }

            if (Structure) Structure.RemoveConstruction(this);
        }

        #endregion

        #region Public: Save/Load

        public override JObject Save()
        {
            var data = base.Save();

            var connectorsData = new JObject();

            // Construction stuffs
            for (int i = 0; i < _myConnectors.Length; i++)
            {
                // A connector that fails to save is logged and skipped, which leaves a gap in the
                // index keys.
                try
                {
                    var myConnectorData = _myConnectors[i].Save();
                    // Index keys such as "[0]Connector" pair each entry with the connector at the
                    // same position in _myConnectors.
                    connectorsData.AddField("[" + i + "]Connector", myConnectorData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Constructing::Load:: Error saving a connector [" + _myConnectors[i].name + "]\n" + e);
                }
            }

            data.AddField("Connectors", connectorsData);

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            var transformContainer = data.GetField(transform.GetType().Name);

            // The local position and rotation are only stored in Pos and Rot here, not applied.
            if (transformContainer)
            {
                Pos = JSerializer.Deserialize<Vector3>(transformContainer.GetField("localPosition"));
                Rot = JSerializer.Deserialize<Quaternion>(transformContainer.GetField("localRotation"));
            }

            var connectorContainer = data.GetField("Connectors");

            for (int i = 0; i < _myConnectors.Length; i++)
            {
                try
                {
                    // Matched by index key; an exception while loading one connector is logged,
                    // and the remaining connectors still load.
                    var myConnectorData = connectorContainer.GetField("[" + i + "]Connector");
                    _myConnectors[i].Load(myConnectorData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Constructing::Load:: Error loading a connector [" + _myConnectors[i].name + "]\n" + e);
                }
            }
        }

        #endregion
    }
}
