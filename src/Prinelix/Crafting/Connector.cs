/*
 * Represents one snap point on a construction piece: its type, an optional material-tier cap, a
 * free/occupied flag and the ConnectorCheck components on the same GameObject. While a piece is
 * being placed, ConnectTo decides whether it may attach to another piece's connector and, if it
 * may, moves the placement onto that connector. After placement, Refresh works out whether another
 * construction now sits on the point. Save and Load persist this state, and linked constructions
 * are stored by reference ID and resolved later in the level loader's deferred step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    [ExecuteInEditMode]
    public class Connector : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Constructing _constructing;

        [SerializeField]
        private ConnectorType _type;

        [SerializeField]
        private MaterialType _maximumTier = MaterialType.NONE;

        /// <summary>
        /// When false, the IsValid setter ignores writes, so Refresh cannot change this connector's
        /// state; Load still writes the field directly.
        /// </summary>
        [SerializeField]
        private bool _canSet = true;

        [SerializeField]
        private bool _checkType = true;

        /// <summary>
        /// True while Refresh found no other construction on the point; ConnectTo refuses targets
        /// whose flag is false.
        /// </summary>
        [SerializeField]
        private bool _isValid;

        /// <summary>
        /// Constructions other than the owner that were found by the last Refresh or relinked after
        /// Load.
        /// </summary>
        private List<Constructing> _constructions = new List<Constructing>();

        private SphereCollider _collider;

        private ConnectorCheck[] _checks;

        #endregion

        #region Properties

        public Constructing Constructing
        {
            get { return _constructing; }
            set { _constructing = value; }
        }

        public IList<Constructing> Constructions
        {
            get { return _constructions; }
        }

        public ConnectorType Type
        {
            get { return _type; }
        }

        public MaterialType MaximumTier
        {
            get { return _maximumTier; }
        }

        public bool CanSet
        {
            get { return _canSet; }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_canSet) _isValid = value;
            }
        }

        public SphereCollider Collider
        {
            get { return _collider; }
        }

        public IList<ConnectorCheck> Checks
        {
            get { return _checks; }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Caches the collider and checks from this GameObject; ConnectTo, Save and Load use them,
        /// so they need Awake to have run.
        /// </summary>
        private void Awake()
        {
            _collider = GetComponent<SphereCollider>();
            _checks = GetComponents<ConnectorCheck>();
        }

        #endregion

        #region Public: Methods

        public bool ConnectTo(Connector connector, Placement placement)
        {
            // Return early if any of these are false
            if (!connector.IsValid) return false;
            // With type checking on, both connectors must have the same type, e.g. a WALL
            // connector only joins another WALL.
            if (_checkType && !(_type == connector.Type)) return false;

            // Return early if our construction's material type is greater than this connector's maximum tier
            if (_maximumTier > 0)
                if (_constructing.CType.MType > _maximumTier) return false;

            // Run all checks. Must all be true
            for (int i = 0; i < _checks.Length; i++)
            {
                // Each check sees the placement and the target connector, and the first false
                // rejects the connection; with no checks this step passes.
                var result = _checks[i].Check(placement, connector);
                if (!result) return false;
            }

            // Set the placement
            placement.Position = connector.transform.position;
            // Together with the position above, this snaps the placement to the target connector's
            // world pose, which Constructing.Placing then copies onto the ghost.
            placement.Rotation = connector.transform.rotation;
            return true;
        }

        public void Refresh()
        {
            // The list is rebuilt from scratch, so a construction that has left the point drops
            // out.
            _constructions.Clear();

            // Looks for Constructing components within 0.3 units of the point, only on the parent
            // GameObject's layer.
            var constructions = PrinelixPhysics.GetComponentsInSphere<Constructing>(transform.position, 0.3f, 1 << transform.parent.gameObject.layer);
            for (int i = 0; i < constructions.Count; i++)
            {
                var construct = constructions[i];
                // The owning piece overlaps its own connectors, so it is skipped.
                if (construct == _constructing) continue;
                _constructions.Add(construct);
            }

            // The point is free only when nothing else remains; e.g. one neighbouring panel gives
            // a count of 1 and marks it occupied, unless _canSet is false.
            IsValid = _constructions.Count == 0;
        }

        #endregion

        #region Public: Save/Load

        public JObject Save()
        {
            var data = new JObject();

            data.AddField("IsValid", JSerializer.Serialize(IsValid));
            data.AddField("Type", JSerializer.Serialize(Type));

            var colliderData = JSerializer.Serialize(_collider);
            // The key is the collider's runtime type name, e.g. SphereCollider, and Load reads it
            // back under the same name.
            data.AddField(_collider.GetType().Name, colliderData);

            var constructions = new JObject();
            for (int i = 0; i < _constructions.Count; i++)
            {
                var construction = _constructions[i];
                // Keys carry the index, e.g. "[0]Construction" and "[1]Construction"; Load walks
                // the children in order and ignores the keys.
                constructions.AddField("[" + i + "]Construction", JSerializer.Serialize(construction.ReferenceId));
            }

            data.AddField("Constructions", constructions);

            return data;
        }

        public void Load(JObject data)
        {
            var validData = data.GetField("IsValid").GetValue<bool>();
            _isValid = validData;

            var typeData = data.GetField("Type");
            // Data without a Type field falls back to the IsMultistory flag, which only maps to
            // FLOOR; when that flag is false, the serialized _type stays as it is.
            if (typeData)
                _type = JSerializer.Deserialize<ConnectorType>(typeData);
            else
            {
                var isMultiStoryData = data.GetField("IsMultistory").GetValue<bool>();
                if (isMultiStoryData) _type = ConnectorType.FLOOR;
            }

            var colliderData = data.GetField(_collider.GetType().Name);
            JSerializer.DeserializeInto(colliderData, _collider);

            // In order to connect, we need all constructions loaded
            _constructions = new List<Constructing>();
            // The list is replaced here and stays empty until the deferred actions run.
            var ccontainer = data.GetField("Constructions");

            if (ccontainer != null && !ccontainer.IsNull())
            {
                for (int i = 0; i < ccontainer.Children.Count; i++)
                {
                    var constructionData = ccontainer.Children[i].GetValue<string>();
                    // Each ID is captured per iteration and resolved when the loader runs its
                    // deferred actions; an ID with no matching construction is logged and skipped,
                    // so the list may end up shorter than the saved one.
                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        var construction = SavingUtilities.FindObjectByReferenceIdOfType<Constructing>(constructionData);
                        if (construction)
                            _constructions.Add(construction);
                        else
                            Debug.LogError("Connector::Load:: Error finding construction by reference [" + constructionData + "]");
                    });
                }
            }
        }

        #endregion
    }
}
