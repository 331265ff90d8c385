/*
 * Unity component for a world item that can be picked up, dragged, used on things, worn down,
 * split into pieces and saved. Awake caches the starting layer, drag, health and durability, and
 * later calls restore or measure against those values. Store and Release switch physics off and
 * back on through DisablePhysics and EnablePhysics. Using the item on another object plays audio
 * and may deal damage; each damaging hit costs one durability point until the item goes empty or
 * is destroyed. Destroy either splits the item into prefabs scattered in a ring or hands it to the
 * Holder to be released and destroyed. Save and Load write and read the same JObject keys.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Extension;
using Prinelix.Serialization.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class InteractiveObject : BaseObject, ISelectable, IAnimatablePrimary, IDraggable, IPhysical, IPickupable, ICraftingDisplayableStorable, IPlatform, IUseable, IInteractable
{
    [SerializeField]
    private string _description;

    [FullInspector.InspectorHeader("Animations")]
    [SerializeField]
    private AnimationType _idle;
    [SerializeField]
    private AnimationType _primary;
    [SerializeField]
    private AnimationType _primaryOnObject;

    [FullInspector.InspectorHeader("Holding Position")]
    [SerializeField]
    private Vector3 _localHoldingPosition;
    [SerializeField]
    private Vector3 _localHoldingRotation;

    [FullInspector.InspectorHeader("Using")]
    [BitMask(typeof(UsingConstraint))]
    [SerializeField]
    private UsingConstraint _usingConstraints;
    /// <summary>
    /// Number of damaging hits the item can deliver, not a health value; DamageObject takes one
    /// point per hit on a damageable target.
    /// </summary>
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _canPickup;
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _canDrag;
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _canUse;
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _canUseOnObjects;
    [SerializeField]
    private bool _singleUse;
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _canDamage;
    [SerializeField, SAVING_CacheDefaultValue]
    private bool _isInteractive;

    [SerializeField]
    private InteractiveObjectClassification _classification = InteractiveObjectClassification.NONE;

    [SerializeField]
    private bool _destroyOnEmpty = true;

    /// <summary>
    /// Built in Awake as the descriptor, a space and the display name, for example "Empty Axe";
    /// DamageObject shows it once durability runs out and the item is not destroyed.
    /// </summary>
    [SAVING_CacheDefaultValue]
    private string _emptyDisplayName;
    [SerializeField]
    private string _emptyDisplayNameDescriptor = "Empty";

    private bool _isPickedUp;
    private bool _isDragging;
    private bool _isPlatform;

    [SerializeField]
    private bool _invincible;

    [SerializeField, SAVING_CacheDefaultValue]
    private float _durabilityPoints;

    /// <summary>
    /// Not serialized. Split only pushes fragments that land closer than this distance to the
    /// centre.
    /// </summary>
    private float _explosionRadius = 1f;

    private float _originalDurabilityPoints;

    [SerializeField]
    private float _damage;

    private float _originalDrag;
    private float _originalAngularDrag;
    [SAVING_CacheDefaultValue]
    private float _currentDrag;
    [SAVING_CacheDefaultValue]
    private float _currentAngularDrag;

    private MaterialPropertyBlock _propertyBlock;

    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Rigidbody _rigidbody;
    [PREFAB_PROCESSOR_GetComponents]
    [SerializeField]
    private Collider[] _colliders;
    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private Collider[] _allColliders;
    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private Renderer[] _renderers;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private LODGroup _lodGroup;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Selecting _selecting;

    private Burning _burning;

    private int _originalLayer;

    [SerializeField]
    private bool _canAttach;

    [SerializeField]
    private Transform _attachingAnchor;

    [SerializeField]
    private bool _canSplit;

    [SerializeField]
    private float _splittingImpactForce;

    [SerializeField]
    private SplittingPrefab[] _splittingPrefabs;

    [SerializeField]
    private AudioClip _splitSound;

    public InteractiveObjectClassification Classification => _classification;

    public string Description => _description;

    public virtual bool Store()
    {
        // Physics is turned off and drag goes back to its cached starting value, so any drag
        // changed while the item was in the world does not carry over.
        _isPickedUp = true;
        Deselect();
        DisablePhysics();
        rigidbody.drag = OriginalDrag;
        CurrentDrag = OriginalDrag;
        return true;
    }

    public virtual void Release()
    {
        // Restores the layer, colliders and non-kinematic body that Store switched off.
        _isPickedUp = false;
        EnablePhysics();
    }

    public virtual string GetDisplayName() => Selecting.DisplayName;

    string IDisplayableStorable.GetDescription() => Description;

    float ICraftingDisplayableStorable.GetHealth()
    {
        // Invincible items report 0 here. Damageable items report health as a fraction of the
        // health cached in Awake, and all other items report durability as a fraction. For
        // example, 25 of 50 health gives 0.5.
        if (_invincible)
            return 0f;
        else if (IsDamageable)
        {
            // The early return for a zero value also keeps a zero divided by a zero original value
            // out of the result.
            if (Mathf.Approximately(HealthPoints, 0f)) return 0f;
            return Mathf.Clamp01(HealthPoints / OriginalHealthPoints);
        }
        else
        {
            if (Mathf.Approximately(_durabilityPoints, 0f)) return 0f;
            return Mathf.Clamp01(_durabilityPoints / _originalDurabilityPoints);
        }
    }

    InteractiveObjectClassification ICraftingDisplayableStorable.GetClassification()
    {
        return _classification;
    }

    public AnimationType Idle => _idle;
    public AnimationType Primary => _primary;
    public AnimationType PrimaryOnObject => _primaryOnObject;

    public Vector3 LocalHoldingPosition => _localHoldingPosition;
    public Vector3 LocalHoldingRotation => _localHoldingRotation;

    public UsingConstraint UsingConstraints => _usingConstraints;

    public bool CanPickUp
    {
        get => _canPickup;
        set => _canPickup = value;
    }

    public bool CanDrag
    {
        get => _canDrag;
        set => _canDrag = value;
    }

    public bool CanUse
    {
        get => _canUse;
        set => _canUse = value;
    }

    public bool CanUseOnObjects
    {
        get => _canUseOnObjects;
        set => _canUseOnObjects = value;
    }

    public bool SingleUse => _singleUse;

    public bool CanDamage
    {
        get => _canDamage;
        set => _canDamage = value;
    }

    public bool IsInteractive
    {
        get => _isInteractive;
        set => _isInteractive = value;
    }

    /// <summary>
    /// Reads and writes the same backing field as IsInteractive, so the two properties cannot
    /// differ.
    /// </summary>
    [SAVING_CacheDefaultValue]
    public bool CanInteract
    {
        get => _isInteractive;
        set => _isInteractive = value;
    }

    public bool DestroyOnEmpty => _destroyOnEmpty;

    public string EmptyDisplayName
    {
        get => _emptyDisplayName;
        set => _emptyDisplayName = value;
    }

    public string EmptyDisplayNameDescriptor => _emptyDisplayNameDescriptor;

    public bool IsPickedUp
    {
        get => _isPickedUp;
        set => _isPickedUp = value;
    }

    public bool IsDragging
    {
        get => _isDragging;
        set => _isDragging = value;
    }

    public bool IsPlatform
    {
        get => _isPlatform;
        set => _isPlatform = value;
    }

    public bool Invincible => _invincible;

    public float DurabilityPoints
    {
        get => _durabilityPoints;
        set => _durabilityPoints = value;
    }

    public float OriginalDurabilityPoints => _originalDurabilityPoints;

    public float damage => _damage;

    public float OriginalDrag => _originalDrag;
    public float OriginalAngularDrag => _originalAngularDrag;
    public float CurrentDrag
    {
        get => _currentDrag;
        set => _currentDrag = value;
    }
    public float CurrentAngularDrag
    {
        get => _currentAngularDrag;
        set => _currentAngularDrag = value;
    }

    public MaterialPropertyBlock PropertyBlock => _propertyBlock;

    /// <summary>
    /// Hides the inherited rigidbody member and fills the serialized field on first access if it is
    /// still unset.
    /// </summary>
    public new Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    public Collider[] colliders => _colliders;
    public Collider[] AllColliders => _allColliders;

    public Renderer[] renderers => _renderers;

    public Selecting Selecting => _selecting;

    public Burning Burning
    {
        get => _burning;
        set => _burning = value;
    }

    GameObject IBase.gameObject => gameObject;

    /// <summary>
    /// Every value cached here is a baseline that later calls depend on: the layer for
    /// EnablePhysics, the drag for Store, and the health and durability for GetHealth. This method
    /// reads the _rigidbody field directly rather than through the lazy property, so the field must
    /// already be assigned.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _originalLayer = gameObject.layer;

        _originalDrag = _rigidbody.drag;
        _originalAngularDrag = _rigidbody.angularDrag;
        _currentDrag = _originalDrag;
        _currentAngularDrag = _originalAngularDrag;

        OriginalHealthPoints = HealthPoints;
        _originalDurabilityPoints = _durabilityPoints;

        _emptyDisplayName = _emptyDisplayNameDescriptor + " " + DisplayName;

        BatchMaterials();
    }

    public virtual void Hold(bool holding)
    {
        if (_lodGroup != null)
        {
            // LOD 0 locks the highest detail while the item is held; -1 hands level selection back
            // to the LODGroup.
            _lodGroup.ForceLOD(holding ? 0 : -1);
        }

        // Registration only happens when an AmplifyMotionEffect instance exists.
        AmplifyMotionEffect.Instance?.RegisterRecursively(gameObject);
    }

    public virtual bool ValidatePrimary(IBase obj) => true;

    public virtual void Use()
    {
        // The audio combination uses the item's own type paired with NONE, because no target
        // object is involved.
        Singleton<AudioManager>.Instance.PlayComboAudio(CType.IType, InteractiveObjectType.NONE, true);
    }

    public virtual void UseOnObject(IBase obj)
    {
        // The sound plays before any damage, so it is heard even when the target cannot be
        // damaged.
        Singleton<AudioManager>.Instance.PlayComboAudio(CType.IType, obj.CType.IType, true);

        if (_canDamage)
        {
            DamageObject(obj);
        }
    }

    /// <summary>
    /// Returns true, if interacting should pick this up (if <see cref="CanInteract"/> is true)
    /// </summary>
    public virtual bool Interact()
    {
        return true;
    }

    public virtual bool InteractWithObject(IBase obj)
    {
        // Delegates to Interact, so overriding Interact also changes how interacting with another
        // object behaves.
        return Interact();
    }

    public virtual void DamageObject(IBase obj)
    {
        // Targets that cannot be damaged cost no durability. For example, durability 3 allows
        // three hits on damageable targets before the empty-or-destroy branch runs.
        if (obj.IsDamageable)
        {
            obj.Damage(_damage);

            if (!_invincible)
            {
                _durabilityPoints -= 1;

                if (_durabilityPoints <= 0)
                {
                    // When the item is kept, durability is clamped to 0 and both use flags are
                    // cleared, which leaves the item as an inert "empty" object under its new
                    // name.
                    if (!_destroyOnEmpty)
                    {
                        _durabilityPoints = 0;
                        DisplayName = _emptyDisplayName;
                        _canUse = false;
                        _canUseOnObjects = false;
                    }
                    else
                    {
                        Destroy();
                    }
                }
            }
        }
    }

    public override void Destroy()
    {
        // A splittable item breaks into its prefabs, and Split then calls Destroy again. Split
        // clears the flag first, so that second call takes the Holder path.
        if (_canSplit)
        {
            Split();
        }
        else
        {
            Holder.Instance.ReleaseAndDestroy(this);
        }
    }

    public virtual void SetRenderer(bool val)
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].enabled = val;
        }
    }

    protected virtual void BatchMaterials()
    {
        _propertyBlock = new MaterialPropertyBlock();
    }

    public virtual void EnablePhysics()
    {
        gameObject.layer = _originalLayer;
        for (int i = 0; i < _colliders.Length; i++)
        {
            _colliders[i].enabled = true;
            _colliders[i].isTrigger = false;
        }

        if (rigidbody)
        {
            rigidbody.isKinematic = false;
        }
    }

    public virtual void DisablePhysics()
    {
        // The ignore-raycast layer, disabled trigger colliders and a kinematic body together stop
        // a stored item from colliding or being hit by raycasts while it is held.
        gameObject.layer = Layers.IGNORE_RAYCAST;
        for (int i = 0; i < _colliders.Length; i++)
        {
            _colliders[i].enabled = false;
            _colliders[i].isTrigger = true;
        }

        if (rigidbody != null)
        {
            rigidbody.isKinematic = true;
        }
    }

    /// <summary>
    /// Works on every collider in the hierarchy, including children, whereas the physics toggles
    /// above only touch this object's own colliders.
    /// </summary>
    public virtual void DisableCollisionsWithCollider(Collider collider)
    {
        for (int i = 0; i < _allColliders.Length; i++)
        {
            Physics.IgnoreCollision(_allColliders[i], collider);
        }
    }

    public virtual void EnableCollisionsWithCollider(Collider collider)
    {
        for (int i = 0; i < _allColliders.Length; i++)
        {
            Physics.IgnoreCollision(_allColliders[i], collider, false);
        }
    }

    public override JObject Save()
    {
        JObject data = base.Save();

        JObject rigidbodyData = JSerializer.Serialize(_rigidbody);
        // The rigidbody block is keyed by its runtime type name; Load looks it up with the same
        // name.
        data.AddField(_rigidbody.GetType().Name, rigidbodyData);

        if (_colliders?.Length > 0)
        {
            JObject collidersData = new JObject();
            for (int i = 0; i < _colliders.Length; i++)
            {
                JObject colliderData = JSerializer.Serialize(_colliders[i]);
                // Each collider key combines its index and type, for example "[0]BoxCollider", so
                // Load only matches when the colliders keep the same order and types.
                collidersData.AddField("[" + i + "]" + _colliders[i].GetType().Name, colliderData);
            }
            data.AddField("Colliders", collidersData);
        }

        // Burning state is written only when a Burning component is attached; Load reads it back
        // under the same condition.
        if (_burning)
        {
            JObject burningData = _burning.Save();
            data.AddField("Burning", burningData);
        }

        data.AddField("durabilityPoints", JSerializer.Serialize(_durabilityPoints));
        data.AddField("isInteractive", JSerializer.Serialize(_isInteractive));
        data.AddField("canUse", JSerializer.Serialize(_canUse));
        data.AddField("canUseOnObjects", JSerializer.Serialize(_canUseOnObjects));
        data.AddField("canDamage", JSerializer.Serialize(_canDamage));

        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        JObject rigidbodyData = data.GetField(_rigidbody.GetType().Name);
        if (rigidbodyData)
        {
            JSerializer.DeserializeInto(rigidbodyData, _rigidbody);
        }

        // For InteractiveObject_PALM, loading stops after the rigidbody, so colliders, burning
        // state, durability and the use flags keep their current values.
        if (this is InteractiveObject_PALM) return;

        if (_colliders?.Length > 0)
        {
            JObject collidersData = data.GetField("Colliders");
            for (int i = 0; i < _colliders.Length; i++)
            {
                JObject colliderData = collidersData.GetField("[" + i + "]" + _colliders[i].GetType().Name);
                JSerializer.DeserializeInto(colliderData, _colliders[i]);
            }
        }

        if (_burning)
        {
            JObject burningData = data.GetField("Burning");
            _burning.Load(burningData);
        }

        // These reads expect every key that Save wrote to be present in the data.
        _durabilityPoints = data.GetField("durabilityPoints").GetValue<float>();
        _isInteractive = data.GetField("isInteractive").GetValue<bool>();
        _canUse = data.GetField("canUse").GetValue<bool>();
        _canUseOnObjects = data.GetField("canUseOnObjects").GetValue<bool>();
        _canDamage = data.GetField("canDamage").GetValue<bool>();
    }

    public bool CanAttach
    {
        get => _canAttach;
        set => _canAttach = value;
    }

    public Transform AttachingAnchor
    {
        get => _attachingAnchor;
        set => _attachingAnchor = value;
    }

    public bool CanSplit
    {
        get => _canSplit;
        set => _canSplit = value;
    }

    public float SplittingImpactForce
    {
        get => _splittingImpactForce;
        set => _splittingImpactForce = value;
    }

    /// <summary>
    /// The speed of the relative velocity is used as the impact force; mass plays no part in it.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (!_canSplit)
            return;

        var relativeVelocity = collision.relativeVelocity;

        var totalForce = relativeVelocity.magnitude;

        ForceCollision(totalForce);
    }

    public SplittingPrefab[] SplittingPrefabs
    {
        get => _splittingPrefabs;
        set => _splittingPrefabs = value;
    }

    public AudioClip SplitSound => _splitSound;

    /// <summary>
    /// A fragment type for Split, giving one prefab and how many copies of it to spawn.
    /// </summary>
    [Serializable]
    public class SplittingPrefab
    {
        [SerializeField]
        private int _quantity;

        [SerializeField]
        private GameObject _prefab;

        public int Quantity
        {
            get => _quantity;
            set => _quantity = value;
        }

        public GameObject Prefab
        {
            get => _prefab;
            set => _prefab = value;
        }
    }

    public virtual void ForceCollision(float force = 0.0f)
    {
        // A threshold of 0 turns impact splitting off altogether.
        if (_splittingImpactForce == 0) return;
        if (force > _splittingImpactForce)
        {
            // For example, an impact of 16 against a threshold of 10 splits the item with a push
            // of 4.
            Split(Mathf.Sqrt(force)); // apply a nerf relative to the impact force of the collision
        }
    }

    public virtual void Split(float force = 0.0f)
    {
        if (_splittingPrefabs == null) return;

        // Cleared before any fragments spawn, so collisions from the fragments cannot trigger
        // another split, and the Destroy call at the end does not loop back into Split.
        _canSplit = false; // To avoid never ending splits

        Singleton<AudioManager>.Instance.PlaySound(_splitSound, 1f, true);

        var count = 0;
        // The total count sets both the angular step and the ring radius. If every quantity is 0,
        // the inner loop never runs, so no division by zero happens.
        for (var i = 0; i < _splittingPrefabs.Length; i++)
        {
            count += _splittingPrefabs[i].Quantity;
        }

        var x = 0;
        for (var i = 0; i < _splittingPrefabs.Length; i++)
        {
            for (var j = 0; j < _splittingPrefabs[i].Quantity; j++)
            {
                // Fragments are spread evenly around a horizontal circle at the item's height. For
                // example, with 4 fragments the angles are 0, 90, 180 and 270 degrees at radius
                // 0.4, and angle 0 places a fragment along +z.
                var angle = (360.0f / count) * (x++);
                var radius = count * 0.1f;
                var spawnPosition = Vector3.zero;
                spawnPosition.x = transform.position.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
                spawnPosition.z = transform.position.z + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
                spawnPosition.y = transform.position.y;

                var splittedObject = CreateSplitPrefab(_splittingPrefabs[i].Prefab, spawnPosition, Quaternion.identity);

                var splittedRigidBody = splittedObject.GetComponent<Rigidbody>();
                if (splittedRigidBody)
                {
                    var vector = splittedObject.transform.position - transform.position;
                    var up = (Vector3.up + vector).normalized;
                    var distance = vector.magnitude;
                    // The distance equals the ring radius of count × 0.1, so only splits with
                    // fewer than 10 fragments apply any push.
                    if (distance < _explosionRadius)
                    {
                        // A force of 0 falls back to 3. With 4 fragments the falloff is 1 − 0.4 /
                        // 1 = 0.6, which gives an impulse of 1.8 along the normalized sum of up
                        // and the outward offset.
                        var _force = Mathf.Approximately(force, 0.0f) ? 3.0f : force;
                        splittedRigidBody.AddForce(up * _force * (1.0f - distance / _explosionRadius), ForceMode.Impulse);
                    }
                }
            }
        }

        // After the fragments exist, Destroy runs again; because _canSplit is now false, the item
        // is released and destroyed through the Holder.
        Destroy();
    }

    public virtual GameObject CreateSplitPrefab(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Spawns with an identity rotation whatever rotation is passed in; subclasses can override
        // this method to change how fragments are created.
        return Instantiate(prefab, position, Quaternion.identity) as GameObject;
    }
}
