/*
 * Moves a physics projectile nose-first along its velocity and, each physics step, checks for a
 * hit just ahead of its tip. FixedUpdate aligns the rigidbody with its velocity, asks the
 * pluggable detection object for a hit within _projectileHead, and on a miss tries several random
 * parallel rays on the auto-aim layers. OnCollision resolves a hit by the collider's physic
 * material: STICK freezes the projectile at the contact, attaches it, pushes the hit body and
 * reports damage; BREAK spawns the gib, raises an audio event and destroys the projectile. Fire
 * and Reset switch the collider and trail between flight and rest.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Utilities;
using FullInspector;
using UnityEngine;

public class ProjectileMovement : BaseBehavior {
    [SerializeField]
    IProjectileCollisionDetection _collisionDetection;
    [SerializeField]
    LayerMask _collisionLayermask;
    [SerializeField]
    LayerMask _autoAimLayermask;
    /// <summary>
    /// Random rays tried per physics step, only when the main check misses.
    /// </summary>
    [SerializeField]
    int _projectileAutoAimSamples = 8;
    [SerializeField]
    AudioSource _audio;
    [SerializeField]
    GameObject _impactParticle;
    [SerializeField]
    GameObject _gib;
    [SerializeField]
    AudioClip _brokenAudioClip;
    /// <summary>
    /// Distance from the pivot to the tip: the cast length, and the set-back used when sticking.
    /// </summary>
    [SerializeField]
    float _projectileHead;
    /// <summary>
    /// Half-width of the square from which auto-aim origins are sampled.
    /// </summary>
    [SerializeField]
    float _projectileAutoAimRadius;
    [SerializeField]
    float _projectileDamage;
    [SerializeField]
    TrailRenderer _trailRenderer;
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    Rigidbody _rigidbody;
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    Collider _collider;

    IProjectile _projectile;

    /// <summary>
    /// Once set, Update and FixedUpdate return early; only Reset clears it.
    /// </summary>
    bool _isStuck = false;

    Vector3 _debugPoint;

    public TrailRenderer TrailRenderer {
        get { return _trailRenderer; }
    }

    public BaseObject Attached { get; set; }

    /// <summary>
    /// Falls back to GetComponent when the serialized reference is empty.
    /// </summary>
    public Rigidbody Rigidbody {
        get {
            if (_rigidbody == null) {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    protected override void Awake() {
        base.Awake();
        // The trail rests under the shared container while not flying; passing false keeps its
        // local values as they are.
        _trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, false);
    }

    public void Initialize(IProjectile projectile) {
        _projectile = projectile;
    }

    void OnDestroy() {
        // The trail may be parented outside this object, so it is passed to BravaNia.Destroy
        // separately.
        BravaNia.Destroy(_trailRenderer);
    }

    public void Fire() {
        // The collider stays off in flight, where hits come from casts; sticking turns it back on.
        _collider.enabled = false;

        _trailRenderer.transform.SetParent(transform, false);
    }

    public void Reset() {
        _collider.enabled = true;
        _isStuck = false;
        Attached = null;
    }

    void Update() {

        if (_isStuck || Rigidbody == null) {
            return;
        }
    }

    void FixedUpdate() {
        if (_isStuck || Rigidbody == null) {
            return;
        }

        // LookRotation needs a non-zero direction, so a resting projectile keeps its rotation.
        if (Rigidbody.velocity != Vector3.zero) {
            Rigidbody.MoveRotation(Quaternion.LookRotation(Rigidbody.velocity));
        }

        RaycastHit hit;

        if (_collisionDetection.CheckCollisions(new Ray(Rigidbody.position, transform.forward), out hit, _projectileHead, _collisionLayermask.value)) {
            OnCollision(hit.rigidbody, hit.collider, hit.point);
        }
        else {
            for (int i = 0; i < _projectileAutoAimSamples; i++) {
                Vector3 aimPointOffset = Vector3.zero;
                // Each axis is sampled in [-r, r]; with r 0.1 a ray starts up to 0.1 off centre on
                // local X and Y.
                aimPointOffset.x = UnityEngine.Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);
                aimPointOffset.y = UnityEngine.Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);
                Vector3 aimPoint = Rigidbody.position + Rigidbody.rotation * aimPointOffset;
                if (Physics.Raycast(new Ray(aimPoint, transform.forward), out hit, _projectileHead, _autoAimLayermask.value)) {
                    PhysicMaterialPenetration penetration = CheckPenetration(hit.collider);

                    if (penetration == PhysicMaterialPenetration.STICK) {
                        // Moving onto the sampled ray's origin first lets OnCollision aim from
                        // there toward the contact.
                        Rigidbody.position = aimPoint;
                    }

                    OnCollision(hit.rigidbody, hit.collider, hit.point);

                    // The first sampled hit ends the search.
                    break;
                }
            }
        }
    }

    void OnCollision(Rigidbody rigidbody, Collider collider, Vector3 point) {
        var penetration = CheckPenetration(collider);

        if (penetration == PhysicMaterialPenetration.STICK) {
            _isStuck = true;
            _debugPoint = point;

            AudioVisual(point);

            // Momentum is taken before the velocity is zeroed and later applied as an impulse to
            // the hit body.
            var force = Rigidbody.mass * Rigidbody.velocity;

            Rigidbody.isKinematic = true;
            Rigidbody.velocity = Vector3.zero;

            var dir = (point - Rigidbody.position).normalized;

            // Puts the tip on the contact: from (0,0,0) toward a point at (0,0,2) with head 0.5
            // the projectile ends at (0,0,1.5).
            transform.position = point - dir * _projectileHead;
            transform.forward = dir;

            // Attachment comes from a BaseObject on the hit body, or else from a RagdollChild's
            // InteractiveObject.
            if (rigidbody != null) {
                Attached = rigidbody.GetComponent<BaseObject>();

                if (Attached == null) {
                    RagdollChild ragdollChild = rigidbody.GetComponent<RagdollChild>();

                    if (ragdollChild) {
                        Attached = ragdollChild.InteractiveObject;
                    }
                }
            }

            if (Attached != null) {
                // Colliders on the projectile hitbox layer are pierced directly; others pierce the
                // attached object's root.
                var targetTransform = (collider.gameObject.layer == Layers.PROJECTILE_HITBOXES) ? collider.transform : Attached.transform;

                _projectile.Pierce(targetTransform);

                rigidbody.AddForce(force, ForceMode.Impulse);

                Shootable shootable = rigidbody.GetComponent<Shootable>();

                if (shootable) {
                    shootable.OnShot?.Invoke(_projectileDamage);
                }
            }

            _trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, false);
            // Enabled only once at rest, after flight ran collider-free.
            _collider.enabled = true; // allows easy pickup
        }
        else if (penetration == PhysicMaterialPenetration.BREAK) {
            Instantiate(_gib, transform.position, transform.rotation);
            EventManager.RaiseEvent(new PlayAudioEvent(_brokenAudioClip));
            BravaNia.Destroy(gameObject);
        }
    }

    PhysicMaterialPenetration CheckPenetration(Collider collider) {
        // A collider with no shared material passes null as the name.
        var materialName = collider.sharedMaterial?.name;
        return PhysicMaterialUtility.GetPenetration(materialName);
    }

    void AudioVisual(Vector3 position) {
        _audio.Play();
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = new Color(0f, 0f, 1f, 1f);
        // Blue marks the tip, red the last contact where the projectile stuck.
        Gizmos.DrawWireSphere(transform.position + transform.forward * _projectileHead, 0.05f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(_debugPoint, 0.05f);
    }
}
