/*
 * Turns a construction object into a projectile that can fly through ProjectileMovement and can
 * lodge in another object. Awake caches the rigidbody settings so Reset can restore them after a
 * flight, and storing the object resets it first. Pierce removes the rigidbody and parents the
 * object to the transform it hit, which blocks re-parenting and dragging. Save records the
 * target's reference id and the parent's name. Load re-attaches in the level loader's deferred
 * step, when the target can be looked up.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ProjectileObject : ConstructionObject, IProjectile
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private ProjectileMovement _projectileMovement;
        [SerializeField]
        private BaseObjectProxy _proxy;
        /// <summary>
        /// Original rigidbody settings captured in Awake, which Reset writes back.
        /// </summary>
        private float _mass;
        private float _drag;
        private float _angularDrag;
        private RigidbodyInterpolation _interpolation;
        private CollisionDetectionMode _collision;

        public ProjectileMovement ProjectileMovement
        {
            get { return _projectileMovement; }
        }

        public BaseObjectProxy Proxy
        {
            get { return _proxy; }
        }

        protected override void Awake()
        {
            base.Awake();

            _projectileMovement.Initialize(this);
            // Movement stays disabled until the projectile is launched.
            _projectileMovement.enabled = false;
            _mass = rigidbody.mass;
            _drag = rigidbody.drag;
            _angularDrag = rigidbody.angularDrag;
            _interpolation = rigidbody.interpolation;
            _collision = rigidbody.collisionDetectionMode;

            // Physics is switched on only outside level loading; while loading, the saved state
            // decides it.
            if (!LevelLoader.IsLoading)
            {
                rigidbody.useGravity = true;
                rigidbody.isKinematic = false;
            }
        }

        public override bool Store()
        {
            Reset();
            return base.Store();
        }

        public virtual void Reset()
        {
            // Called first because Pierce removes the rigidbody.
            this.CheckRigidbody();
            rigidbody.mass = _mass;
            rigidbody.drag = _drag;
            rigidbody.angularDrag = _angularDrag;
            rigidbody.interpolation = _interpolation;
            rigidbody.collisionDetectionMode = _collision;

            _projectileMovement.Reset();
            _projectileMovement.enabled = false;
            CanParent = true;
            CanDrag = true;
        }

        public virtual void Pierce(Transform transform)
        {
            // After lodging, the object cannot be re-parented or dragged until Reset.
            this.RemoveRigidbody();
            this.ParentTo(transform);
            CanParent = false;
            CanDrag = false;
        }

        public override JObject Save()
        {
            JObject data = base.Save();

            // Written only while the projectile is attached to something; the parent is saved by
            // name and looked up again in Load.
            if (_projectileMovement.Attached)
            {
                JObject attachedData = new JObject();
                attachedData.AddField("AttachedId", _projectileMovement.Attached.ReferenceId);
                attachedData.AddField("Parent", transform.parent.name);
                data.AddField("ProjectileAttached", attachedData);
            }

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            JObject attachedData = data.GetField("ProjectileAttached");
            if (attachedData)
            {
                // Deferred so that the target object exists before it is looked up by reference
                // id.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        JObject attachedId = attachedData.GetField("AttachedId");
                        InteractiveObject attachedTo = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(attachedId.GetValue<string>());

                        if (attachedTo)
                        {
                            _projectileMovement.Attached = attachedTo;
                            JObject parentData = attachedData.GetField("Parent");
                            Transform parent = attachedTo.transform.FindNestedChild(parentData.GetValue<string>());
                            Pierce(parent);

                            // The saved transform data is applied again after Pierce re-parents
                            // the object, so the saved values land on the object under its new
                            // parent.
                            JObject transformData = data.GetField(transform.GetType().Name);
                            JSerializer.DeserializeInto(transformData, transform);
                        }
                        else
                        {
                            Debug.LogError(string.Format("Projectile:: Couldn't find attached [{0}]", attachedId));
                            // A projectile whose target cannot be found is destroyed.
                            gameObject.Destroy();
                        }
                    }
                );
            }
        }
    }
}
