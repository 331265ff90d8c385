/*
 * Base component for placed crafting objects: on Start it attaches itself under a parent
 * transform, it tracks health that Damage lowers until the object is destroyed, and it writes its
 * transform, display name and health into JSON. Load reads the same three keys back that Save
 * writes, so the two methods must change together. After loading, it initializes the
 * level-of-detail controller if one is assigned.
 */
using UnityEngine;

using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Processing;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class BaseObject : SaveablePrefab, IBase
    {
        #region Constants
        #endregion

        #region Statics
        #endregion

        #region Fields

        private Transform                      _transform;
        private Transform                      _transformParent;

        [HideInInspector]
        [SerializeField] private CraftingType  _cType = new CraftingType();

        [SerializeField] private string        _displayName;
        [SerializeField] private bool          _isDamageable;
        [SerializeField] private float         _healthPoints;
        [SerializeField] private float         _originalHealthPoints;
        [SerializeField] private AudioClip     _damageSound;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField] private Rendering.LodController _lodController;

        #endregion

        #region Properties

        /// <summary>
        /// Caches the Transform component on first access; Awake also fills the cache, so later
        /// reads skip GetComponent.
        /// </summary>
        public new Transform                    transform { get { if (!_transform) { _transform = GetComponent<Transform>(); } return _transform; } }
        public Transform                        TransformParent { get { return _transformParent; } set { _transformParent = value; } }

        /// <summary>
        /// Falls back to the GameObject's name when no display name is set, and stores that name so
        /// the fallback is kept and saved.
        /// </summary>
        public string                           DisplayName { get { if (string.IsNullOrEmpty(_displayName)) { _displayName = gameObject.name; } return _displayName; } set { _displayName = value; } }
        public CraftingType                     CType { get { return _cType; } set { _cType = value; } }

        public bool                             IsDamageable { get { return _isDamageable; } set { _isDamageable = value; } }
        public float                            HealthPoints { get { return _healthPoints; } set { _healthPoints = value; } }
        public float                            OriginalHealthPoints { get { return _originalHealthPoints; } set { _originalHealthPoints = value; } }
        public bool                             CanParent { get; set; } = true;
        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();
            _transform = transform;
        }

        protected virtual void Start()
        {
            Parent();
        }

        /// <summary>
        /// Only an object with no parent is moved. It goes under TransformParent or, when that is
        /// unset, under the world's dynamic save container. If neither exists the parent stays
        /// null. An object that already has a parent is left where it is.
        /// </summary>
        public virtual void Parent()
        {
            if (transform.parent == null)
            {
                if (_transformParent == null)
                {
                   _transformParent = Singleton<StrandedWorld>.Instance?.SaveDynamicContainer;
                }
                transform.parent = _transformParent;
            }
        }

        public virtual void Select() {}
        public virtual void Deselect() {}

        /// <summary>
        /// Health can go negative, and any damage that brings it to zero or below destroys the
        /// object: 10 health and 12 damage gives -2 and a Destroy call. The damage sound plays
        /// before this check, whatever the amount.
        /// </summary>
        public virtual void Damage(float damage)
        {
            Singleton<AudioManager>.Instance.PlaySound(_damageSound, 1f, true);
            
            HealthPoints -= damage;

            if ( HealthPoints <= 0 )
            {
                Destroy();
            }
        }

        public virtual void Destroy()
        {
            BravaNia.Destroy(gameObject);
        }
        
        #region Save/Load
        public override JObject Save()
        {
            JObject jsonData = base.Save();

            JObject jsonTransform = JSerializer.Serialize(transform);
            // The transform is stored under its type name, which Load uses as the key to find it
            // again.
            jsonData.AddField(transform.GetType().Name, jsonTransform);

            jsonData.AddField("displayName", JSerializer.Serialize(_displayName));
            jsonData.AddField("healthPoints", JSerializer.Serialize(_healthPoints));
            
            return jsonData;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            JObject jsonTransform = data.GetField(transform.GetType().Name);
            JSerializer.DeserializeInto(jsonTransform, transform);

            string displayName = data.GetField("displayName").GetValue<string>();
            _displayName = displayName;

            float healthPoints = data.GetField("healthPoints").GetValue<float>();
            _healthPoints = healthPoints;
            
            // The controller is set up here because LodController.Start skips Initialize while a
            // level is loading.
            if (_lodController != null)
            {
                _lodController.Initialize();
            }
        }
        #endregion Save/Load

        #endregion
    }
}
