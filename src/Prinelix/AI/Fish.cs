/*
 * Drives one fish that swims toward random waypoints inside a cube centred on its FishSystem,
 * moving through its Rigidbody each physics step and offset by the player's velocity. Initialize
 * must run before Update does useful work, since it stores the system transform, builds the cube
 * and radius from Width, places the fish and picks the first waypoint. Update checks containment
 * each frame: a fish outside the cube is respawned or pooled, and one outside the vertical band or
 * touching terrain enters a hidden polling state that only drifts with the player until it is
 * clear. Subclasses can reshape motion through the virtual Move, CheckCollisions, Respawn,
 * NewWaypoint and TargetModifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.AI {
  public class Fish : MonoBehaviour {
    [SerializeField]
    private float _minimumHeight = -1f;
    [SerializeField]
    private float _maximumHeight;
    [SerializeField]
    private float _turnSpeed = 2f;
    [SerializeField]
    private float _waypointDistance = 20f;
    [SerializeField]
    private float _minimumSwimmingSpeed;
    [SerializeField]
    private float _maximumSwimmingSpeed;
    [SerializeField]
    private float _fishBoundsSize = 0.2f;
    [Range(0, 1)]
    [SerializeField]
    private float _randomizedDirection = 0.4f;

    /// <summary>
    /// Hold the inspector values captured in Awake; the protected properties let subclasses read
    /// them back after changing TurnSpeed or WaypointDistance.
    /// </summary>
    private float _originalTurnSpeed;
    private float _originalWaypointDistance;
    [SerializeField]
    private FishSystem.FishSpecies _species;
    /// <summary>
    /// List this fish removes itself from when it is pooled in Respawn or destroyed in Kill.
    /// </summary>
    private List<Fish> _population;

    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private Collider _collider;
    private Vector3 _targetPosition;
    /// <summary>
    /// Edge length of the containment cube, set before Initialize; Width 10 gives a 10-unit cube
    /// and Radius 5, so the vertical band is the system's y ±5.
    /// </summary>
    private float _width;
    private float _radius;
    private LayerMask _layermask;
    /// <summary>
    /// While true the fish is hidden and FixedUpdate only shifts it by the player's velocity;
    /// Update clears it once the fish is back in the band, inside the cube and off terrain.
    /// </summary>
    private bool _polling;

    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private InteractiveObject _interactiveObject;
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private Rigidbody _rigidbody;
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private Animator _animator;
    private Transform _fishSystemTransform;
    private Bounds _fishBounds;
    /// <summary>
    /// Look-ahead of the sphere cast, fixed in Awake as twice the swimming speed but at least 1:
    /// speed 0.3 gives 1, speed 3 gives 6.
    /// </summary>
    private float _raycastDistance;
    private float _swimmingSpeed;
    private float _originalSpeed;
    private float _direction;

    public float MinimumHeight {
      get {
        return _minimumHeight;
      }
    }
    public float MaximumHeight {
      get {
        return _maximumHeight;
      }
    }
    protected float TurnSpeed {
      get {
        return _turnSpeed;
      } set {
        _turnSpeed = value;
      }
    }
    protected float OriginalTurnSpeed {
      get {
        return _originalTurnSpeed;
      } set {
        _originalTurnSpeed = value;
      }
    }
    protected float WaypointDistance {
      get {
        return _waypointDistance;
      } set {
        _waypointDistance = value;
      }
    }
    protected float OriginalWaypointDistance {
      get {
        return _originalWaypointDistance;
      } set {
        _originalWaypointDistance = value;
      }
    }
    protected float FishBoundsSize {
      get {
        return _fishBoundsSize;
      }
    }
    public List<Fish> Population {
      get {
        return _population;
      } set {
        _population = value;
      }
    }
    public FishSystem.FishSpecies Species {
      get {
        return _species;
      }
    }
    public Vector3 TargetPosition {
      get {
        return _targetPosition;
      } protected set {
        _targetPosition = value;
      }
    }
    public float Width {
      get {
        return _width;
      } set {
        _width = value;
      }
    }
    public float Radius {
      get {
        return _radius;
      } protected set {
        _radius = value;
      }
    }
    public LayerMask Layermask {
      get {
        return _layermask;
      } set {
        _layermask = value;
      }
    }
    protected bool Polling {
      get {
        return _polling;
      } set {
        _polling = value;
      }
    }
    public InteractiveObject InteractiveObject {
      get {
        return _interactiveObject;
      }
    }
    protected float RaycastDistance {
      get {
        return _raycastDistance;
      }
    }
    protected float SwimmingSpeed {
      get {
        return _swimmingSpeed;
      } set {
        _swimmingSpeed = value;
      }
    }
    protected float OriginalSpeed {
      get {
        return _originalSpeed;
      }
    }

    /// <summary>
    /// Picks this fish's speed once from the inspector range and records the base speed, turn speed
    /// and waypoint distance that later code reads.
    /// </summary>
    private void Awake () {
      if (_animator) {
        _animator.applyRootMotion = false;
        _animator.speed = _swimmingSpeed;
        _animator.SetFloat("Speed", _swimmingSpeed);
        _animator.SetFloat("Direction", 0);
      }

      _swimmingSpeed = UnityEngine.Random.Range(_minimumSwimmingSpeed, _maximumSwimmingSpeed);
      _originalSpeed = _swimmingSpeed;
      _originalTurnSpeed = _turnSpeed;
      _originalWaypointDistance = _waypointDistance;
      _raycastDistance = Mathf.Max(1,_swimmingSpeed * 2);
    }

    /// <summary>
    /// The start point is random within Radius of the system, then clamped and passed through
    /// TargetModifier before the first waypoint is chosen from it.
    /// </summary>
    public void Initialize (FishSystem fishSystem) {
      _fishSystemTransform = fishSystem.transform;
      _fishBounds = new Bounds(_fishSystemTransform.position, new Vector3(_width, _width, _width));
      _radius = _width * 0.5f;
      float flip = (UnityEngine.Random.value < 0.5f) ? 1 : -1;
      Vector3 p = UnityEngine.Random.insideUnitSphere * flip * _radius;
      p = ClampToBounds(p);
      p = TargetModifier(p);
      transform.position = _fishSystemTransform.position + p;
      NewWaypoint();
    }

    private void Update () {
      // All per-frame logic waits while a level is loading.
      if (LevelLoader.IsLoading) return;
      if (_polling) {
        // Outside the band, only horizontal containment is tested by projecting the fish onto the
        // system's height; the fish respawns if it left the cube sideways and otherwise stays
        // polling.
        bool heightPosCheck = transform.position.y > (_fishSystemTransform.position.y + _radius);
        bool heightNegCheck = transform.position.y < (_fishSystemTransform.position.y + -_radius);
        bool heightCheck = heightPosCheck || heightNegCheck;
        if (heightCheck) {
          _fishBounds.center = _fishSystemTransform.position;
          if (_fishBounds.Contains(
            new Vector3(transform.position.x, _fishSystemTransform.position.y, transform.position.z)
          )) {
          }
          else {
            Respawn();
          }
        }
        else {
          _fishBounds.center = _fishSystemTransform.position;
          bool boundsCheck = _fishBounds.Contains(transform.position);
          if (!boundsCheck) {
            Respawn();
          }
          else {
            // This uses the full bounds size, while CheckCollisions uses half, so a fish must be
            // clearer of terrain to leave polling than to enter it.
            bool terrainCheck = Physics.CheckSphere(
              transform.position,
              _fishBoundsSize,
              (1 << Layers.TERRAIN));
            if (!terrainCheck) {
              _polling = false;
              _interactiveObject.SetRenderer(true);
            }
          }
        }
      } else {
        _fishBounds.center = _fishSystemTransform.position;
        if (!_fishBounds.Contains(transform.position)) {
          Respawn();
        } else {
          // The arrival threshold equals the swimming speed: at speed 2 a new waypoint is picked
          // once the fish is within 2 units.
          if ((transform.position - _targetPosition).magnitude < _swimmingSpeed) {
            NewWaypoint();
          }
          CheckCollisions();
          UpdateAnimations();
        }
      }
    }

    /// <summary>
    /// Subtracting the player's velocity each step shifts fish opposite to the player's motion; the
    /// vertical part is dropped when the player is out of water or floating.
    /// </summary>
    private void FixedUpdate () {
      if (LevelLoader.IsLoading) return;
      if (_rigidbody == null) return;
      Vector3 playerSpeed = Singleton<PlayerMovement>.Instance.GetVelocity();
      if (!Singleton<PlayerMovement>.Instance.inWater || Singleton<PlayerMovement>.Instance.isFloating) {
        playerSpeed.y = 0;
      }
      if (_polling) {
        _rigidbody.MovePosition(_rigidbody.position - playerSpeed);
      } else {
        this.Move(playerSpeed);
      }
    }

    /// <summary>
    /// The forward step is speed times deltaTime, and rotation eases toward facing the waypoint by
    /// speed × turn speed × deltaTime per step: speed 2, turn 2 and 0.02 s give 0.08.
    /// </summary>
    protected virtual void Move (Vector3 playerSpeed) {
      Vector3 f = (transform.forward * _swimmingSpeed) * Time.deltaTime;
      _rigidbody.MoveRotation(Quaternion.Lerp(
        transform.localRotation,
        Quaternion.LookRotation(_targetPosition - transform.position),
        (_swimmingSpeed * _turnSpeed) * Time.deltaTime));
      _rigidbody.MovePosition((_rigidbody.position + f) - playerSpeed);
    }

    /// <summary>
    /// A sphere cast hit ahead replaces the waypoint with one WaypointDistance away, turned 90
    /// degrees to the right about the fish's up axis; then the fish enters polling if it is outside
    /// the band or overlapping terrain.
    /// </summary>
    protected virtual void CheckCollisions () {
      RaycastHit hit;
      if (Physics.SphereCast(
        new Ray(transform.position, transform.forward),
        _fishBoundsSize,
        out hit,
        _raycastDistance,
        _layermask)) {
        Quaternion r = Quaternion.AngleAxis(90, transform.up);
        Vector3 newDir = r * transform.forward;
        _targetPosition = transform.position + (newDir * _waypointDistance);
        _targetPosition = ClampToBounds(_targetPosition);
        _targetPosition = TargetModifier(_targetPosition);
      }
      bool terrainCheck = Physics.CheckSphere(
        transform.position,
        _fishBoundsSize * 0.5f,
        (1 << Layers.TERRAIN));
      bool heightPosCheck = transform.position.y > (_fishSystemTransform.position.y + _radius);
      bool heightNegCheck = transform.position.y < (_fishSystemTransform.position.y + -_radius);
      if (heightPosCheck || heightNegCheck || terrainCheck) {
        _polling = true;
        _interactiveObject.SetRenderer(false);
      }
    }

    /// <summary>
    /// If FishSystem refuses a respawn for this species, the fish leaves its population and returns
    /// to the pool. Otherwise it moves to the far side along the negated local position, at 0.99 of
    /// Radius so it lands just inside: local (6,0,0) with Radius 5 puts it at centre + (-4.95,0,0).
    /// </summary>
    protected virtual void Respawn () {
      if (!Singleton<FishSystem>.Instance.CheckForRespawn(_species)) {
        Population.Remove(this);
        Singleton<FishSystem>.Instance.PoolFish(this);
      } else {
        Vector3 dir = (-transform.localPosition).normalized;
        Vector3 p = _fishSystemTransform.position + (dir * (_radius * 0.99f));
        p = ClampToBounds(p);
        p = TargetModifier(p);
        _rigidbody.position = p;
        bool terrainCheck = Physics.CheckSphere(
          transform.position,
          _fishBoundsSize * 0.5f,
          (1 << Layers.TERRAIN));
        bool heightPosCheck = transform.position.y > (_fishSystemTransform.position.y + _radius);
        bool heightNegCheck = transform.position.y < (_fishSystemTransform.position.y + -_radius);
        if (heightPosCheck || heightNegCheck || terrainCheck) {
          _polling = true;
          _interactiveObject.SetRenderer(false);
        }
        NewWaypoint();
      }
    }

    /// <summary>
    /// The blended direction is at most unit length, so with 0.4 it is 0.6 forward plus 0.4 random,
    /// and the waypoint can fall closer than WaypointDistance.
    /// </summary>
    protected virtual void NewWaypoint () {
      float flip = (UnityEngine.Random.value < 0.5f) ? 1 : -1;
      Vector3 dir = Vector3.Lerp(
        transform.forward,
        UnityEngine.Random.insideUnitSphere * flip,
        _randomizedDirection);
      _targetPosition = _rigidbody.position + (dir * _waypointDistance);
      _targetPosition = ClampToBounds(_targetPosition);
      _targetPosition = TargetModifier(_targetPosition);
    }

    /// <summary>
    /// Making the collider solid and the body dynamic under gravity lets the fish fall before this
    /// component is handed to BravaNia.Destroy.
    /// </summary>
    public void Kill () {
      if (_population != null) {
        _population.Remove(this);
      }
      _collider.isTrigger = false;
      _rigidbody.useGravity = true;
      _rigidbody.isKinematic = false;
      BravaNia.Destroy<Fish>(this);
    }

    /// <summary>
    /// The dot product ranges from -1 to 1: a target straight ahead gives 0 and one directly to the
    /// right gives 1. Animator playback speed follows the swimming speed.
    /// </summary>
    private void UpdateAnimations () {
      if (!_animator) return;
      // Check if TargetPosition is left or right of transform.forward
      _direction = Vector3.Dot(
        (_targetPosition - transform.position).normalized,
        transform.right.normalized);
      _animator.SetFloat("Direction", _direction);
      _animator.SetFloat("Speed", _swimmingSpeed);
      _animator.speed = _swimmingSpeed;
    }

    /// <summary>
    /// Only y is limited; x and z pass through, so horizontal containment relies on the cube test
    /// in Update and on Respawn.
    /// </summary>
    protected Vector3 ClampToBounds (Vector3 point) {
      Vector3 v = point;
      v.y = Mathf.Clamp(v.y, _maximumHeight, _minimumHeight);
      return v;
    }

    /// <summary>
    /// Hook applied after every clamp of a position or waypoint; the base version returns the point
    /// unchanged.
    /// </summary>
    protected virtual Vector3 TargetModifier (Vector3 point) {
      return point;
    }
  } // class
} // namespace
