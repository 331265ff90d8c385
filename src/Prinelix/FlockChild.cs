/*
 * Drives one flock member through idle, take-off, flying, landing and dying states by moving its
 * Rigidbody toward a local waypoint scattered around the species waypoint that FlockController
 * sets. Flying_Update eases speed, steers, dodges obstacles with short raycasts and, when the
 * landing timer runs out, claims a LandingSpot from LandingSpotController; Landing_Update then
 * glides onto it and hands over to Idle. Idle counts down to a take-off, or Scare cuts it short
 * when the player comes within the scaring radius. State changes are made by assigning
 * CurrentState, and Initialize must run before any state that reads the controllers.
 */
using FullInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix
{
    /// <summary>
    /// Every state method shares the timers, speeds and flags below, and Reset re-rolls most of
    /// them whenever the bird is reused.
    /// </summary>
    public class FlockChild : StateMachine<FlockChild>
    {
        #region Constants

        /// <summary>
        /// Rotation damping forced during the last 5 units of a landing approach and on the spot
        /// itself.
        /// </summary>
        private const float LANDING_DAMPING = 5;
        /// <summary>
        /// Once within 0.3 units of the landing spot, target speed becomes this fraction of
        /// _minSpeed.
        /// </summary>
        private const float LANDING_SPEED_MODIFIER = 0.5f;

        #endregion

        /// <summary>
        /// Half-width of the cube around SpeciesWaypoint in which SetLocalWaypoint picks this
        /// bird's own target; FlockController also uses it as the spawn scatter radius.
        /// </summary>
        [SerializeField]
        private float _localWaypointSpreadRadius = 3;

        /// <summary>
        /// Reset and RandomizeSpeed draw the target speed from this range; _maxSpeed also sets
        /// take-off, migration and landing-approach speed.
        /// </summary>
        [SerializeField]
        private float _minSpeed = 1;

        [SerializeField]
        private float _maxSpeed = 1;

        /// <summary>
        /// Range for _damping, picked by Lerp from where the rolled target speed falls after
        /// Normalize against the speed range.
        /// </summary>
        [SerializeField]
        private float _minRotationDamper = 1;

        [SerializeField]
        private float _maxRotationDamper = 2;

        /// <summary>
        /// Playback speed range for looping clips, picked the same way from the rolled speed.
        /// </summary>
        [SerializeField]
        private float _minAnimationSpeed = 0.5f;

        [SerializeField]
        private float _maxAnimationSpeed = 2;

        [SerializeField]
        private float _minIdleTime = 1;

        [SerializeField]
        private float _maxIdleTime = 1;

        /// <summary>
        /// Range for _landingTime, the seconds of flight before the bird looks for a landing spot.
        /// </summary>
        [SerializeField]
        private float _minFlyTime = 1;

        [SerializeField]
        private float _maxFlyTime = 1;

        /// <summary>
        /// Raycast avoidance toggle; the close landing approach switches it off and take-off
        /// switches it back on.
        /// </summary>
        bool _avoid = true;
        /// <summary>
        /// Sideways offset added to the forward vector for the two angled avoidance rays.
        /// </summary>
        float _avoidance = 0.3f;
        bool _flapping = true;

        private FlockController _controller;
        private LandingSpotController _landingSpotController;

        [SerializeField]
        private FlockSpecies _species;

        [SerializeField]
        private bool _scaredOfPlayer;

        /// <summary>
        /// Player distance that scares an idle bird; landing spots within it are rejected.
        /// </summary>
        [SerializeField]
        private float _scaringRadius;

        /// <summary>
        /// Clip names are looked up on _animation through its indexer, so the land, take-off and
        /// die clips must exist there; those three are treated as one-shot clips.
        /// </summary>
        [SerializeField, Header("Animation Clips")]
        private string _idleAnimation;

        [SerializeField]
        private string _soarAnimation;

        [SerializeField]
        private string _flapAnimation;

        [SerializeField]
        private string _landAnimation;

        [SerializeField]
        private string _takeOffAnimation;

        [SerializeField]
        private string _dieAnimation;

        /// <summary>
        /// Spot this bird has claimed; the bird sets Occupied and FlockChild on it when claiming
        /// and clears them when releasing.
        /// </summary>
        private LandingSpot _landingSpot;
        /// <summary>
        /// Point the bird steers toward; it is redrawn around SpeciesWaypoint on arrival, or set
        /// directly for take-off and landing.
        /// </summary>
        private Vector3 _localWaypoint;
        private float _speed;

        [SerializeField]
        private float _targetSpeed;
        private float _damping;

        private float _idleTime;
        private float _soarTime;
        private float _landingTime;
        private float _idleTimer;
        private float _soarTimer;
        private float _landingTimer;
        private bool _avoidUp;
        private bool _avoidDown;
        private float _flyTime;
        /// <summary>
        /// Seconds spent without reaching the local waypoint; the arrival threshold grows with it.
        /// </summary>
        private float _stuck;

        /// <summary>
        /// Set at take-off and cleared on the first waypoint arrival, which is also when vertical
        /// avoidance comes back.
        /// </summary>
        private bool _takenOff;
        private bool _soaring;
        /// <summary>
        /// While true the bird never tries to land; Migrate sets it and Reset clears it.
        /// </summary>
        private bool _migrating;

        /// <summary>
        /// Set by Scare or Migrate so that the next take-off flies away from _scaredPosition
        /// instead of straight ahead.
        /// </summary>
        private bool _scared;
        private Vector3 _scaredPosition;

        [SerializeField, PREFAB_PROCESSOR_GetComponentInChildren]
        private Animation _animation;

        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private Rigidbody _rigidbody;

        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private FlockChildAudio _flockChildAudio;

        public FlockSpecies Species
        {
            get { return _species; }
        }

        public float LocalWaypointSpreadRadius
        {
            get { return _localWaypointSpreadRadius; }
        }

        public LandingSpot LandingSpot
        {
            get { return _landingSpot; }
            set { _landingSpot = value; }
        }

        /// <summary>
        /// Shared flock target assigned by FlockController; a bird coming within 2 units of it
        /// makes the controller pick the next one for the whole species.
        /// </summary>
        public Vector3 SpeciesWaypoint
        {
            get;
            set;
        }

        #region Monobehaviour Methods

        private void Awake()
        {
            // Reset rolls _targetSpeed first, and RandomizeAnimationSpeed then reads it.
            Reset();

            RandomizeAnimationSpeed();
            RandomizeAnimationStartingFrame();
        }

        #endregion

        #region Methods

        public void Initialize(FlockController controller, LandingSpotController landingSpots)
        {
            _controller = controller;
            _landingSpotController = landingSpots;
        }

        /// <summary>
        /// Re-rolls speed, damping and timers and clears the flight flags. FlockController calls it
        /// whenever a bird is spawned, and Migrate calls it before forcing flight.
        /// </summary>
        public void Reset()
        {
            _targetSpeed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);
            _damping = Mathf.Lerp(_minRotationDamper, _maxRotationDamper, _targetSpeed.Normalize(_minSpeed, _maxSpeed));

            _idleTimer = 0;
            _soarTimer = 0;
            _idleTime = UnityEngine.Random.Range(_minIdleTime, _maxIdleTime);
            _landingTime = UnityEngine.Random.Range(_minFlyTime, _maxFlyTime);
            // Starting the landing timer at a random point staggers when birds of one flock first
            // try to land; with _landingTime 20 and a starting timer of 15, the first landing
            // check comes after 5 seconds.
            _landingTimer = UnityEngine.Random.Range(0, _landingTime);
            _avoid = true;
            _avoidUp = true;
            _avoidDown = true;

            _takenOff = false;
            _migrating = false;
            _scared = false;
            _scaredPosition = Vector3.zero;
        }

        private void RandomizeAnimationStartingFrame()
        {
            // Each clip gets a random phase so birds sharing a prefab do not move in step; the
            // one-shot clips are then rewound so they start from their beginning.
            foreach (AnimationState animation in _animation)
            {
                animation.time = UnityEngine.Random.value * animation.length;
            }

            _animation[_landAnimation].time = 0;
            _animation[_takeOffAnimation].time = 0;
            _animation[_dieAnimation].time = 0;
        }

        private void RandomizeAnimationSpeed()
        {
            var normalizedSpeed = _targetSpeed.Normalize(_minSpeed, _maxSpeed);
            var speed = Mathf.Lerp(_minAnimationSpeed, _maxAnimationSpeed, normalizedSpeed);

            foreach (AnimationState animation in _animation)
                animation.speed = speed;

            // Flap runs at a fixed speed, 3 for seagulls and 1 otherwise, overriding the per-bird
            // speed, and the one-shot clips play at normal speed.
            _animation[_flapAnimation].speed = _species == FlockSpecies.Seagull ? 3f : 1f;
            _animation[_landAnimation].speed = 1.0f;
            _animation[_takeOffAnimation].speed = 1.0f;
            _animation[_dieAnimation].speed = 1.0f;
        }

        private void RandomizeSpeed()
        {
            _targetSpeed = UnityEngine.Random.Range(_minSpeed, _maxSpeed);
            // Same roll as in Reset; it runs on every waypoint arrival, so a bird's speed changes
            // from leg to leg.
            _damping = Mathf.Lerp(_minRotationDamper, _maxRotationDamper, _targetSpeed.Normalize(_minSpeed, _maxSpeed));
        }

        private void Idle_Update()
        {
            _animation.CrossFade(_idleAnimation, 0.7f);

            _idleTimer += Time.deltaTime;
            // With _idleTime 4 and 0.02 second frames, the bird takes off after about 200 frames.
            if (_idleTimer > _idleTime)
            {
                _idleTimer = 0;

                CurrentState = FlockChildState.TakingOff;
            }

            // The player check runs every idle frame, and Scare only acts in Idle, so this is
            // where a nearby player triggers a take-off.
            if (_scaredOfPlayer && _controller.Player && (_controller.Player.position - transform.position).sqrMagnitude < _scaringRadius.Sqr())
                Scare(_controller.Player.transform.position);
        }

        private IEnumerator Idle_EnterState()
        {
            _speed = 0f;
            _targetSpeed = 0f;

            // Audio plays only while idle; Idle_ExitState stops it.
            if (_flockChildAudio) _flockChildAudio.Play();

            yield break;
        }

        private IEnumerator Idle_ExitState()
        {
            // Clearing the timer here means a scare-triggered exit does not carry idle time into
            // the next rest.
            _idleTimer = 0f;

            if (_flockChildAudio) _flockChildAudio.Stop();

            yield break;
        }


        private void Flying_Update()
        {
            _animation.CrossFade(_flapAnimation, 0.5f);

            _soarTimer += Time.deltaTime;
            if (_soarTimer > _soarTime)
                _soarTimer = 0;

            // Move first, then test arrival against the new position, then advance the landing
            // timer.
            DoMovement();

            CheckIfReachedWaypoint();
            CheckIfNeedToLand();
        }

        private void DoMovement()
        {
            // Lerp with Time.deltaTime as its factor eases speed: at 0.02 seconds per frame, about
            // 2% of the remaining gap closes each frame.
            _speed = Mathf.Lerp(_speed, _targetSpeed, Time.deltaTime);

            var relative = _localWaypoint - _rigidbody.position;

            // LookRotation needs a non-zero direction, so steering is skipped when the bird sits
            // exactly on the waypoint.
            if (relative != Vector3.zero)
            {
                var rotation = Quaternion.LookRotation(relative);
                _rigidbody.rotation = Quaternion.Slerp(_rigidbody.rotation, rotation, Time.deltaTime * _damping);
            }

            // Motion follows the current facing, not the direction to the waypoint, so the bird
            // arcs toward it as the rotation catches up.
            _rigidbody.position += transform.forward * _speed * Time.deltaTime;

            DoAvoidance();
        }

        private void DoAvoidance()
        {
            if (!_avoid) return;

            var hit = new RaycastHit();
            var forward = transform.forward;

            var rotation = Quaternion.identity;
            var eulerAngles = Vector3.zero;

            var position = Vector3.zero;
            position = _rigidbody.position;
            rotation = _rigidbody.rotation;
            eulerAngles = _rigidbody.rotation.eulerAngles;

            // A hit on the right-angled ray within 5 units yaws left by 400 * deltaTime * _damping
            // degrees; at 0.02 seconds with damping 1.5 that is 12 degrees. The left ray is cast
            // only when the right one misses.
            if (Physics.Raycast(_rigidbody.position, forward + transform.right * _avoidance, out hit, 5f, _controller.AvoidanceMask.value))
            {
                eulerAngles.y -= (400 * Time.deltaTime * _damping);

                rotation.eulerAngles = eulerAngles;

                _rigidbody.rotation = rotation;
            }
            else if (Physics.Raycast(_rigidbody.position, forward + transform.right * -_avoidance, out hit, 5f, _controller.AvoidanceMask.value))
            {
                eulerAngles.y += (400 * Time.deltaTime * _damping);

                rotation.eulerAngles = eulerAngles;

                _rigidbody.rotation = rotation;
            }

            // Ground within 5 units below lowers Euler x, pitching the nose up, and lifts the body
            // 3 units per second. The up ray is cast only when the down ray misses. Both stay off
            // from landing until the first waypoint after the next take-off.
            if (_avoidDown && Physics.Raycast(_rigidbody.position, Vector3.down, out hit, 5f, _controller.AvoidanceMask.value))
            {
                eulerAngles.x -= 300 * Time.deltaTime * _damping;

                rotation.eulerAngles = eulerAngles;

                _rigidbody.rotation = rotation;

                position.y += (300 * Time.deltaTime * 0.01f);
                _rigidbody.position = position;
            }
            else if (_avoidUp && Physics.Raycast(_rigidbody.position, Vector3.up, out hit, 5f, _controller.AvoidanceMask.value))
            {
                eulerAngles.x += 300 * Time.deltaTime * _damping;

                rotation.eulerAngles = eulerAngles;

                _rigidbody.rotation = rotation;

                position.y -= (300 * Time.deltaTime * 0.01f);
                _rigidbody.position = position;
            }
        }

        private void CheckIfReachedWaypoint()
        {
            // The threshold grows with _stuck as 1 + _stuck, so a bird that keeps missing its
            // waypoint eventually counts as arrived and picks a new one.
            if ((_rigidbody.position - _localWaypoint).sqrMagnitude < (1 + _stuck).Sqr())
            {
                SetLocalWaypoint();
                RandomizeSpeed();

                if (_takenOff)
                {
                    _takenOff = false;

                    _avoidUp = true;
                    _avoidDown = true;
                }

                _stuck = 0;
            }
            else
            {
                _stuck += Time.deltaTime;
            }

            // Any bird near the species waypoint makes the controller advance it for the whole
            // species, or end the flock during migration.
            if ((_rigidbody.position - SpeciesWaypoint).sqrMagnitude < 2f.Sqr())
            {
                _controller.SetNewWaypointForSpecies(_species, transform.forward);
            }
        }

        private void CheckIfNeedToLand()
        {
            // Migrating birds never land.
            if (_migrating) return;

            _landingTimer += Time.deltaTime;

            if (_landingTimer > _landingTime)
            {
                // Candidates are limited to the controller's MaxLandingSpotDistance and filtered
                // by ValidateLandingSpot.
                _landingSpot = _landingSpotController.FindLandingSpot(_species, _rigidbody.position, _controller.MaxLandingSpotDistance, ValidateLandingSpot);

                if (_landingSpot)
                {
                    // The claim is recorded on the spot; TakingOff_EnterState and Migrate clear it
                    // again.
                    _landingSpot.FlockChild = this;
                    _landingSpot.Occupied = true;

                    _landingTimer = 0;

                    CurrentState = FlockChildState.Landing;
                }
                else
                {
                    // When no spot is found, a full _landingTime passes before the next search.
                    _landingTimer = 0;
                }
            }
        }

        private bool ValidateLandingSpot(LandingSpot landingSpot)
        {
            // Without a player every spot passes.
            if (_controller.Player)
            {
                return (_controller.Player.transform.position - landingSpot.transform.position).sqrMagnitude > _scaringRadius.Sqr();
            }

            return true;
        }

        private void Landing_Update()
        {
            // Vertical avoidance is turned off on every landing frame so that ground rays do not
            // push the bird away from the spot.
            _avoidUp = false;
            _avoidDown = false;

            _localWaypoint = _landingSpot.transform.position;

            var distance = (_rigidbody.position - _landingSpot.transform.position).magnitude;

            // Target speed shrinks as the bird nears the spot, kept between 0.1 and _maxSpeed.
            _targetSpeed = Mathf.Max(0.1f, _maxSpeed * Mathf.Clamp01(distance.Normalize(0f, 5f)));

            if (distance < 5f && distance > 0.3f)
            {
                _damping = LANDING_DAMPING;
                _avoid = false;

                if (distance > 3f)
                {
                    _animation.CrossFade(_soarAnimation, 0.5f);
                }
                else
                {
                    _animation.CrossFade(_landAnimation, 0.2f);
                }

                DoMovement();
            }
            else if (distance <= 0.3f)
            {
                _damping = LANDING_DAMPING;

                if (distance > 0.01f)
                {
                    _targetSpeed = _minSpeed * LANDING_SPEED_MODIFIER;
                    // Each frame the bird moves a _speed * deltaTime fraction of the remaining
                    // offset, so it settles onto the spot instead of overshooting.
                    _rigidbody.position -= (_rigidbody.position - _landingSpot.transform.position) * _speed * Time.deltaTime;
                }

                // The switch to Idle happens below 0.1, but the rotation blend below still runs in
                // this frame.
                if (distance < 0.1f)
                    CurrentState = FlockChildState.Idle;

                var rot = Quaternion.Lerp(_rigidbody.rotation, _landingSpot.transform.rotation, (1f - distance.Normalize(0f, 0.3f)));

                // Only pitch and roll come from the blend toward the spot's rotation; yaw keeps
                // the bird's own heading.
                _rigidbody.rotation = Quaternion.Euler(rot.eulerAngles.x, _rigidbody.rotation.eulerAngles.y, rot.eulerAngles.z);
            }
            else
            {
                // Beyond 5 units the bird flies normally toward the spot with low damping.
                _damping = 1f;

                DoMovement();
            }
        }

        private void TakingOff_Update()
        {
            DoMovement();
        }

        private IEnumerator TakingOff_EnterState()
        {
            // _takenOff makes vertical avoidance return at the first waypoint, and any claimed
            // spot is released here.
            _takenOff = true;
            _avoid = true;

            if (_landingSpot)
            {
                _landingSpot.FlockChild = null;
                _landingSpot.Occupied = false;
            }

            // A scared bird flees horizontally away from the scare point at full speed, aiming 10
            // units out at world height 10.
            if (_scared)
            {
                _speed = _maxSpeed;
                _targetSpeed = _maxSpeed;
                _damping = _maxRotationDamper;
                var direction = transform.position - _scaredPosition;
                direction.y = 0;
                direction.Normalize();
                _rigidbody.rotation = Quaternion.LookRotation(direction);
                _localWaypoint = transform.position + direction * 10;
                _localWaypoint.y = 10;

                _scared = false;
            }
            else
            {
                // Otherwise the bird starts slowly, accelerates toward _maxSpeed and aims 10 units
                // ahead at height 10.
                _speed = 0.1f;
                _targetSpeed = _maxSpeed;
                _damping = _maxRotationDamper;

                _localWaypoint = transform.position + transform.forward * 10;
                _localWaypoint.y = 10;
            }

            _animation.CrossFade(_takeOffAnimation, 0.1f);

            // Flying begins only after the full take-off clip has played.
            yield return new WaitForSeconds(_animation[_takeOffAnimation].length);

            CurrentState = FlockChildState.Flying;
        }

        private void Dying_Update()
        {
            _animation.CrossFade(_dieAnimation, 0.2f);
            _rigidbody.AddForce(transform.forward * _speed, ForceMode.VelocityChange);
            _rigidbody.AddTorque(transform.forward * -600f * _speed, ForceMode.VelocityChange);

            // The controller drops this bird and spawns a replacement before the component is
            // destroyed.
            _controller.RemoveChildFromFlock(this);

            BravaNia.Destroy(this);
        }

        public void Kill()
        {
            // The Rigidbody is made non-kinematic so that the forces in Dying_Update take effect.
            _rigidbody.isKinematic = false;
            CurrentState = FlockChildState.Dying;
        }

        public void Scare(Vector3 position)
        {
            // Only idle birds react; flying, landing or taking-off birds ignore the call.
            if (!(CurrentState.Equals(FlockChildState.Idle))) return;

            _scared = true;
            _scaredPosition = position;

            CurrentState = FlockChildState.TakingOff;
        }

        /// <summary>
        /// An idle bird takes off as if scared from just behind it, so it flies straight ahead. Any
        /// other bird drops a pending landing, re-rolls its state and flies at _maxSpeed.
        /// _migrating is set last, after Reset has cleared it, so the bird does not land again
        /// until a later Reset.
        /// </summary>
        public void Migrate()
        {
            if (CurrentState.Equals(FlockChildState.Idle))
            {
                _scared = true;
                _scaredPosition = transform.position - transform.forward;

                CurrentState = FlockChildState.TakingOff;
            }
            else
            {
                if (CurrentState.Equals(FlockChildState.Landing) && _landingSpot)
                {
                    _landingSpot.FlockChild = null;
                    _landingSpot.Occupied = false;
                }

                Reset();

                _targetSpeed = _maxSpeed;

                CurrentState = FlockChildState.Flying;
            }

            _migrating = true;
        }

        public void SetLocalWaypoint()
        {
            // Each axis is drawn on its own, so the point lies in a cube of side 2 * radius around
            // SpeciesWaypoint; radius 3 gives offsets from -3 to 3 on every axis.
            var xRandom = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);
            var yRandom = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);
            var zRandom = UnityEngine.Random.Range(-_localWaypointSpreadRadius, _localWaypointSpreadRadius);

            _localWaypoint = SpeciesWaypoint + new Vector3(xRandom, yRandom, zRandom);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            // Editor gizmo showing the current steering target while the bird is selected.
            Gizmos.DrawLine(_rigidbody.position, _localWaypoint);

            Gizmos.DrawWireSphere(_localWaypoint, 0.3f);
        }

        #endregion
    }
}
