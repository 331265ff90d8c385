/*
 * The root of a raft. It holds the shared StructureBuoyancy whose RaftBuoyancys list raft tiles
 * join and leave, and Recenter keeps the root at the mean of those tiles. It records the
 * Rigidbody's starting drag values for dragging and routes damage to whichever tile is under the
 * screen center. After loading it rebuilds the buoyancy list from child RaftBuoyancy components
 * and resizes it.
 */
using Prinelix.Ocean;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_STRUCTURE_RAFT : Construction_STRUCTURE, IPlatform, IDraggable, ISelectable
    {
        [SerializeField] private StructureBuoyancy _structureBuoyancy;

        private bool _isPlatform;
        [SerializeField] private bool _canDrag;
        private bool _isDragging;
        /// <summary>
        /// Copied from the Rigidbody in Awake; afterwards they change only through their
        /// properties.
        /// </summary>
        private float _currentDrag;
        private float _currentAngularDrag;

        #region Properties central
        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField] private Rigidbody _rigidbody;
        public StructureBuoyancy StructureBuoyancy
        {
            get { return _structureBuoyancy; }
        }

        #region IPlatform
        public bool IsPlatform
        {
            get { return _isPlatform; }
            set { _isPlatform = value; }
        }
        #endregion

        #region IDraggable
        public bool CanDrag
        {
            get { return _canDrag; }
            set { _canDrag = value; }
        }

        public bool IsDragging
        {
            get { return _isDragging; }
            set { _isDragging = value; }
        }

        public float CurrentDrag
        {
            get { return _currentDrag; }
            set { _currentDrag = value; }
        }

        public float CurrentAngularDrag
        {
            get { return _currentAngularDrag; }
            set { _currentAngularDrag = value; }
        }

        public Rigidbody rigidbody
        {
            get { return _rigidbody; }
        }
        #endregion

        #region ISelectable
        [PREFAB_PROCESSOR_GetComponentAttribute]
        [SerializeField] private Selecting _selecting;
        public Selecting Selecting
        {
            get { return _selecting; }
        }
        #endregion
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // _rigidbody must be assigned before Awake, because both drag values are read from it
            // here.
            _currentDrag = rigidbody.drag;
            _currentAngularDrag = rigidbody.angularDrag;
        }

        public void EnablePhysics()
        {
        }

        public void DisablePhysics()
        {
        }

        public override void Damage(float damage)
        {
            // Find our own constructingRaft
            RaycastHit hit;
            // Casts from the main camera through the screen center, 4.1 units along the raft
            // layer; with no hit, or a hit without Construction_RAFT, the damage is not applied.
            if (Physics.Raycast(Cameras.Main.ScreenPointToRay(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0f)),
                out hit, 4.1f, 1 << Layers.CONSTRUCTIONS_RAFTS))
            {
                Construction_RAFT constructingRaft = hit.collider.GetComponent<Construction_RAFT>();
                if (constructingRaft)
                {
                    constructingRaft.Damage(damage);
                    // If the buoyancy list is empty right after the tile's damage, Destroy is
                    // called on the structure itself.
                    if (_structureBuoyancy.RaftBuoyancys.Count == 0)
                        Destroy();
                }
            }
        }

        public override void Recenter()
        {
            // Tiles and constructions are unparented first so that moving the root doesn't carry
            // them along.
            Vector3 center = Vector3.zero;
            for (int i = 0; i < StructureBuoyancy.RaftBuoyancys.Count; i++)
            {
                center += StructureBuoyancy.RaftBuoyancys[i].transform.position;
                StructureBuoyancy.RaftBuoyancys[i].transform.parent = null;
            }
            for (int i = 0; i < Constructions.Count; i++)
                Constructions[i].transform.parent = null;
            // The root goes to the mean tile position, so tiles at x 0 and x 4 put it at x 2;
            // reparenting below keeps every child's world position.
            center /= StructureBuoyancy.RaftBuoyancys.Count;
            transform.position = center;
            for (int i = 0; i < StructureBuoyancy.RaftBuoyancys.Count; i++)
                StructureBuoyancy.RaftBuoyancys[i].transform.parent = transform;
            for (int i = 0; i < Constructions.Count; i++)
                Constructions[i].transform.parent = transform;
        }

        #region ISaveable
        public override void Load(JObject data)
        {
            base.Load(data);
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                // Queued after the base's re-linking actions, and it collects every RaftBuoyancy
                // under the root before Resize.
                StructureBuoyancy.RaftBuoyancys = GetComponentsInChildren<RaftBuoyancy>().ToList();
                StructureBuoyancy.Resize();
            });
        }
        #endregion
    }
}
