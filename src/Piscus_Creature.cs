using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Shark creature behaviour that doesn't use netcode. Each shark has it's own brain which controls movement,
/// player attack, baits and flee mechanics. This creature's natural habitat is within the circle of biomeSize,
/// piscuses are always trying to look for morsels in their environment.
/// </summary>
public class Piscus_Creature : StateMachine<Piscus_Creature>
{
    [SerializeField]
    bool debug = false;

    //Change this bool to switch between original and diver's remix behaviour.
    bool experimentalBehaviour = true;

    //The shark is kept inside the biome circle, if it goes beyond it, it will swim back in.
    float _biomeSize = 225;

    public enum BehaviourState
    {
        Explore,
        InspectTarget,
        CircleTarget,
        AttackObject, //Unused
        AttackingObject, //Unused
        AttackPlayer,
        AttackingPlayer,
        Flee,
        FleeBiome,
        Speared,
        Die
    }

    public PiscusInspectionManager.PiscusType Species;

    [SerializeField]
    [Prinelix.PREFAB_PROCESSOR_GetComponent]
    private InteractiveObject_PISCUS _interactiveObject;
    
    public PiscusInspectionManager.PiscusType[] Predators;

    [SerializeField]
    LayerMask _collisionLayermask;

    [SerializeField]
    LayerMask _attackingCollisionLayermask;

    LayerMask _currentCollisionMask;

    //Jaw attack listens to this boolean. If is turned on, shark will occaissionally attack the player.
    public bool attackHumans = false;

    //Current time of circling the targeted bait
    float _currentCircleTime = 0;

    //Current speed of the shark
    float _currentSpeed = 0;

    float _adjustedSpeed = 0;

    //Whether the shark is braking
    bool _breaking = false;

    [SerializeField]
    [Prinelix.PREFAB_PROCESSOR_GetComponent]
    Rigidbody _rigidBody;

    //Reference to the player gameobject.
    Transform _player;

    //Special position to approach if the shark finds an object of interest.
    Vector3 _inspectionPosition;

    //Position to swim towards to when fleeting the associated biome area
    Vector3 _fleeBiomePosition;

    //Position the shark is currently swimming towards.
    Vector3 _movementPosition;

    //Distance between the shark's position and it's destination position.
    float _distanceToMovePos;

    //Reference to the biom's center so the shark doesn't break out of the area too much.
    Vector3 _biomeCenter;

    //If the shark has found a bait, this is the bait.
    PiscusBait _currentTarget;

    float _clampedHeight;

    //Debug field to see what the shark is doing in realtime in the inspector.
    [SerializeField]
    BehaviourState DebugCurrentState;

    [SerializeField]
    Animation _anim;

    [SerializeField]
    Transform _mouthPosition;

    [SerializeField]
    Transform _mouthPlayerPosition;

    float _attackingTime = 0;

    float inspectingTime = 0;

    float _wayPointStuckTime = 0;

    float _underTerrainTime = 0;

    float _targetOutOfReachTime = 0;

    //Time elapsed since the shark last took damage.
    float _lastDamagedTime = 0;

    [SerializeField]
    GameObject _sharkTracker;

    PiscusBait _currentAttackTarget;

    bool _playerEngaged = false;

    Transform _fleeAwayFrom;

    PiscusBait _playerBait;

    //Damage to do to the player on a nip attack.
    [SerializeField]
    float _attackDamage = 200;

    //Damage to do to the player when grabbed.
    [SerializeField]
    float _mainAttackDamage = 500;

    //Chance of a shark taking out the player.
    [SerializeField]
    float _attackEventChance = 0.3f;

    //How fast the shark becomes aggressive.
    [SerializeField]
    float _aggression = 4;

    //Trigger when a subsequent bait is being investigated - should be really low number or tied with circle radius because when the player is within the circle radius, the shark will seek the new bait.
    [SerializeField]
    float _inspectRadius = 10;

    //Trigger range to automatically circle the player.
    [SerializeField]
    float _triggerSize = 10;

    //Distance to circle the bait.
    [SerializeField]
    float _circleRadius = 15;

    float _curCircleRadius = 15;

    //Frequency that the shark will change circling direction randomly.
    [SerializeField]
    float _randCircleFreq = 0.5f;

    //The time taken to circle the bait before the shark eventually moves away.
    [SerializeField]
    float _circleTargetTime = -1;

    //Minimum swimming speed
    [SerializeField]
    float _minSpeed = 3;

    //Maximum swimming speed
    [SerializeField]
    float _maxSpeed = 10;

    //Waypont sphere lower y-value
    [SerializeField]
    float _minExploreDepth = -30;

    //Waypont sphere upper y-value
    [SerializeField]
    float _maxExploreDepth = 0;

    //Distance to the next random waypoint.
    float _waypointDistance = 20;

    //Random waypoint target position lower limit.
    float _curWaypointHeight = -1;

    //Shark bounding box
    [SerializeField]
    float _piscusBoundsSize = 1;

    //Scaled shark bounding box
    float _raycastDistance = 1;

    //The allowable distance away from the waypoint before dubbed as 'reached'
    [SerializeField]
    float _waypointArrivalDist = 2;

    //Rate of jaw attacks.
    [SerializeField]
    float _attackRate = 10;

    //Activation for jaw attacks when above a value, triggered when the speed is going up, usually set by distance to player
    [SerializeField]
    float _attackMetre = 0;

    //Internal timer to make the jaw attack on an interval
    float _lastAttack = 100;

    //If the attack has been setup and in the animation period.
    bool _attackSetup = false;

    public int wideRayDistance = 20;
    public int tightRayDistance = 20;
    public int longRayDistance = 20;
    public int sideRayDistance = 4;

    //Braking factor from the long center ray.
    public float longRayBraking = 0;

    #region Piscus raycasting

    //Dynamic steering with rays towards points of interest.
    void DynamicCollision()
    {
        _raycastDistance = 6;

        // Distance is measured in 3D against a centre set at height 0, so a deep shark counts as
        // further out than its horizontal distance alone.
        if ((transform.position - _biomeCenter).magnitude > _biomeSize)
        {
            if (!CurrentState.Equals(BehaviourState.FleeBiome))
            {
                CurrentState = BehaviourState.FleeBiome;
            }
        }

        SteerAvoidance();

        // Only the terrain layer counts here. Time inside terrain is added up but never reset
        // while outside, so short overlaps spread over time also add up to the 5 second limit.
        if(Physics.CheckSphere(transform.position, _piscusBoundsSize * 0.5f, 1 << Layers.TERRAIN))
        {
            _underTerrainTime += Time.deltaTime;
        }

        if(_underTerrainTime > 5)
        {
            _underTerrainTime = 0;
            // The timer is cleared before starting the coroutine, so only one repositioning starts
            // per 5 seconds of overlap.
            StartCoroutine(SetupPiscusPosition());
        }

    }

    //Sets the shark outside the ground terrain.
    IEnumerator SetupPiscusPosition()
    {
        RaycastHit hit;
        Vector3 startPos;
        int attempts = 0;
        // Each attempt runs in the same frame; the loop never yields until it succeeds or gives
        // up.
        while (true)
        {
            // Random point up to _biomeSize on each horizontal axis around the current position,
            // 50 units up, then cast down onto the collision layers. With _biomeSize 225 the
            // search square is 450 units wide.
            startPos = transform.position + new Vector3(UnityEngine.Random.Range(-_biomeSize, _biomeSize), 50, UnityEngine.Random.Range(-_biomeSize, _biomeSize));
            if (Physics.SphereCast(startPos, 4, -Vector3.up, out hit, Mathf.Infinity, _collisionLayermask))
            {
                // Only hits deeper than 5 below zero are accepted, so the shark is never placed on
                // shallow ground or above the water line.
                if (hit.point.y < -5)
                {
                    if (hit.point.y < _minExploreDepth)
                    {
                        // Deep ground is raised to the lowest explore depth so the shark starts
                        // inside its allowed height band.
                        transform.position = new Vector3(hit.point.x, _minExploreDepth, hit.point.z);
                    }
                    else
                    {
                        // Otherwise the shark is put 5 units above the ground it hit.
                        transform.position = hit.point + Vector3.up * 5;
                    }
                    yield break;
                }
            }

            attempts++;
            // After 21 failed casts the shark is destroyed, so this coroutine always ends within a
            // bounded number of frames.
            if (attempts > 20)
            {
                Destroy(gameObject);
                yield break;
            }
        }
    }

    //Steering to stay away from seafloor +/- obstacles.
    void SteerAvoidance()
    {
        bool frontLeft = false;
        bool frontRight = false;
        bool farFrontLeft = false;
        bool farFrontRight = false;
        bool sideLeft = false;
        bool sideRight = false;
        bool centerLongRay = false;

        // Local forward in world space. Each ray below rotates it around the shark's up axis by a
        // fixed angle.
        Vector3 rayPos = transform.TransformDirection(new Vector3(0, 0, 1));
        // Rays start 0.2 units below the centre along the shark's down axis.
        Vector3 startPos = transform.position + -transform.up * 0.2f;
        RaycastHit hit;

        float wideLeft = 0;
        float wideRight = 0;
        float tightLeft = 0;
        float tightRight = 0;
        float sideLeftNum = 0;
        float sideRightNum = 0;

        if (debug)
        {
            Debug.DrawRay(startPos, Quaternion.AngleAxis(25, transform.up) * rayPos * wideRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(-25, transform.up) * rayPos * wideRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(7, transform.up) * rayPos * tightRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(-7, transform.up) * rayPos * tightRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(0, transform.up) * rayPos * longRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(90, transform.up) * rayPos * sideRayDistance, Color.white);
            Debug.DrawRay(startPos, Quaternion.AngleAxis(-90, transform.up) * rayPos * sideRayDistance, Color.white);
        }

        //If the jaw is attacking, then turn off looking forwards so it can attack.
        if (_currentTarget != null && _currentAttackTarget)
        {
            _currentCollisionMask = _attackingCollisionLayermask;
        }
        else
        {
            _currentCollisionMask = _collisionLayermask;
        }

        //RaycastLeftL
        wideLeft = 0;
        frontLeft = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(25, transform.up) * rayPos, out hit, wideRayDistance, _currentCollisionMask))
        {
            // Hits at or above _clampedHeight are ignored, so the water surface band never causes
            // steering.
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(25, transform.up) * rayPos * wideRayDistance, Color.red);
                }
                // Pull grows as the hit gets closer: at distance 0 it is -0.5, at the full ray
                // length it is 0. A hit at 10 of 20 gives -0.25.
                wideLeft = Mathf.Lerp(-0.5f, 0, hit.distance / wideRayDistance);
                frontLeft = true;
            }
        }

        //RaycastRightR
        wideRight = 0;
        frontRight = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(-25, transform.up) * rayPos, out hit, wideRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(-25, transform.up) * rayPos * wideRayDistance, Color.red);
                }
                wideRight = Mathf.Lerp(0.5f, 0, hit.distance / wideRayDistance);
                frontRight = true;
            }
        }

        //RaycastLeftL2
        tightLeft = 0;
        farFrontLeft = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(7, transform.up) * rayPos, out hit, tightRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(7, transform.up) * rayPos * tightRayDistance, Color.red);
                }
                // Tight rays pull twice as hard as wide ones, from -1 at contact to 0 at full
                // length.
                tightLeft = Mathf.Lerp(-1, 0, hit.distance / tightRayDistance);
                farFrontLeft = true;
            }
        }

        //RaycastRightR2
        tightRight = 0;
        farFrontRight = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(-7, transform.up) * rayPos, out hit, tightRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(-7, transform.up) * rayPos * tightRayDistance, Color.red);
                }
                tightRight = Mathf.Lerp(1, 0, hit.distance / tightRayDistance);
                farFrontRight = true;
            }
        }

        //RaycastLeftLs
        sideLeftNum = 0;
        sideLeft = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(90, transform.up) * rayPos, out hit, sideRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(90, transform.up) * rayPos * sideRayDistance, Color.red);
                }
                sideLeftNum = Mathf.Lerp(-0.5f, 0, hit.distance / sideRayDistance);
                sideLeft = true;
            }
        }

        //RaycastRightRs
        sideRightNum = 0;
        sideRight = false;
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(-90, transform.up) * rayPos, out hit, sideRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(-90, transform.up) * rayPos * sideRayDistance, Color.red);
                }
                sideRightNum = Mathf.Lerp(0.5f, 0, hit.distance / sideRayDistance);
                sideRight = true;
            }
        }

        longRayBraking = 0;
        //RaycastLong
        if (Physics.Raycast(startPos, Quaternion.AngleAxis(0, transform.up) * rayPos, out hit, longRayDistance, _currentCollisionMask))
        {
            if (hit.point.y < _clampedHeight)
            {
                if (debug)
                {
                    Debug.DrawRay(startPos, Quaternion.AngleAxis(0, transform.up) * rayPos * longRayDistance, Color.red);
                }
                // The long ray sets braking from 1 at contact down to 0.1 at full length. The
                // value is stored on a public field; it is not used in this file.
                longRayBraking = Mathf.Lerp(1, 0.1f, hit.distance / longRayDistance);
                centerLongRay = true;
            }
        }

        if (debug)
        {
            Debug.DrawRay(startPos, transform.forward * longRayDistance + transform.up, Color.white);
        }

        _breaking = false;

        // Any blocked ray marks the shark as braking, unless a free up or down ray below clears
        // it.
        if (frontLeft || frontRight || farFrontLeft || farFrontRight || sideLeft || sideRight || centerLongRay)
        {
            //face away from the object to avoid.
            _breaking = true;

            // When all four forward rays are blocked, the shark picks a point 6 units to the side
            // at 90 degrees and skips the rest of the steering.
            if (frontLeft && frontRight && farFrontLeft && farFrontRight)
            {
                Quaternion rot = Quaternion.AngleAxis(90, transform.up);
                Vector3 dir90 = rot * transform.forward;

                _movementPosition = transform.position + dir90 * 6;
                _movementPosition = ClampToBounds(_movementPosition);

                return;
            }

            // Stays zero when only side rays hit, so no vertical push is added then.
            Vector3 upDown = Vector3.zero;
            //Keep going upright if it is a long wall in front of the creature.
            if (frontLeft || frontRight || farFrontLeft || farFrontRight || centerLongRay)
            {
                //RaycastFrontUp
                if (!Physics.Raycast(startPos, transform.forward * longRayDistance + transform.up, out hit, longRayDistance, _currentCollisionMask))
                {
                    if (debug)
                    {
                        Debug.DrawRay(startPos, transform.forward * longRayDistance + transform.up, Color.red);
                    }
                    upDown = transform.up;
                    _breaking = false;
                }
                else
                {
                    //RaycastFrontDown
                    if (!Physics.Raycast(startPos, transform.forward * longRayDistance + -transform.up, out hit, longRayDistance, _currentCollisionMask))
                    {
                        if (debug)
                        {
                            Debug.DrawRay(startPos, transform.forward * longRayDistance + -transform.up, Color.yellow);
                        }
                        upDown = -transform.up;
                        _breaking = false;
                    }
                }
            }

            // Left rays give negative values and right rays positive ones. When left and right
            // hits balance, the sum is zero, the normalized side vector becomes zero and the shark
            // keeps straight ahead.
            float deltaTurn = wideLeft + tightLeft + tightRight + wideRight + sideLeftNum + sideRightNum;
            // The target is one unit forward plus a 6 unit sideways step plus any vertical push.
            _movementPosition = transform.position + transform.forward + (transform.right * deltaTurn).normalized * 6 + upDown;
            _movementPosition = ClampToBounds(_movementPosition);
        }
    }

    //Picks the opposite direction of the targetted position.
    Vector3 Avoid(Vector3 targetPos, float _distance = 6)
    {
        // A point at _distance units from the shark on the side away from targetPos.
        Vector3 avoidDir = transform.position - targetPos;
        // The integer form of Random.Range excludes its upper bound, so this side offset is only
        // ever -1 or 0.
        Vector3 newDir = transform.position + avoidDir.normalized * _distance + transform.right * UnityEngine.Random.Range(-1, 1);
        return newDir;
    }

    #endregion

    //Check if the player's bait is close enough and if the player is in the center of the water column.
    void CheckForPlayer()
    {
        // The target is cleared every call, so any target that is not the player's bait is dropped
        // whenever this runs.
        currentTarget = null;
        // The player's bait becomes the target only when the player is within _triggerSize and the
        // bait is ready.
        if ((transform.position - _player.transform.position).magnitude < _triggerSize)
        {
            if (_playerBait.baitReady)
            {
                currentTarget = _playerBait;
            }
        }        
    }

    //Picks a random position within the radius and clamps it the the depth limits.
    void NewExploreWaypoint()
    {
        // Picks +1 or -1 with equal chance to flip the random sphere direction.
        float randomDir = UnityEngine.Random.value < 0.5f ? 1 : -1;
        // Blends 60% forward with 40% random, so new waypoints mostly stay ahead of the shark.
        Vector3 dir = Vector3.Lerp(transform.forward, UnityEngine.Random.insideUnitSphere * randomDir, 0.4f);
        _movementPosition = transform.position + dir * _waypointDistance;
        _movementPosition = ClampToBounds(_movementPosition);
    }

    //Clamps the vector3 to y bounds.
    Vector3 ClampToBounds(Vector3 point, bool minClamp = true)
    {
        Vector3 ret = point;
        if(minClamp)
            ret.y = Mathf.Clamp(ret.y, _curWaypointHeight, _clampedHeight);
        else
            ret.y = Mathf.Clamp(ret.y, _curWaypointHeight, 0);

        return ret;
    }

    //Used for bait-shark / player-shark circling behviour.
    Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
    {
        Vector2 v = position - center;
        float d = v.magnitude;
        // Points inside the circle are returned unchanged; only points outside are pulled onto the
        // rim. If position equals center, d is 0 but this branch is skipped, so there is no divide
        // by zero.
        if (radius < d)
        {
            // scale v down to length radius and put it at circle center
            Vector2 dir = v / d;
            position = center + dir * radius;
        }

        return position;
    }

    //Slowly regains all healthpoints, if allowed.
    void RegainHealth()
    {
        // Healing starts only after 550 seconds with no damage, at 0.25 HP per second. The timer
        // stops counting once past 550 and is reset by ApplyDamage.
        if(_lastDamagedTime > 550)
        {
            if(_interactiveObject.HealthPoints < _interactiveObject.OriginalHealthPoints)
            {
                _interactiveObject.HealthPoints += 0.25f * Time.deltaTime;
            }
        }
        else
        {
            _lastDamagedTime += Time.deltaTime;
        }
        
    }

    public PiscusBait currentTarget
    {
        get
        {
            return _currentTarget;
        }
        set
        {
            _currentTarget = value;
        }
    }

    #region Start and destroy
    void Start()
    {
        // Debug drawing is always off at runtime, whatever is set in the inspector.
        debug = false;

        _player = PlayerMovement.Instance.transform;
        _playerBait = _player.GetComponent<PiscusBait>();

        _curCircleRadius = _circleRadius;

        CharacterController characterController = PlayerMovement.Instance.CharacterController;
        foreach(Collider c in _interactiveObject.AllColliders)
        {
            // The shark's colliders never collide with the player's controller, so contact is
            // handled by the attack logic, not by physics.
            Physics.IgnoreCollision(characterController, c);
        }

        // With max depth 0 and bounds size 1 the ceiling is -1.
        _clampedHeight = _maxExploreDepth - _piscusBoundsSize;

        if(_sharkTracker != null)
        {
            // About 15% of sharks get an active tracker.
            if(UnityEngine.Random.value < 0.15f)
            {
                _sharkTracker.SetActive(true);
            }
            else
            {
                _sharkTracker.SetActive(false);
            }
        }

        if(_anim != null)
        {
            //Setup animation layers and wrap modes.
            _anim.wrapMode = WrapMode.Loop;
            // Attack plays on layer 2 and holds its last frame, so it overrides the swim layers
            // until disabled.
            if (_anim["Attack"])
            {
                _anim["Attack"].layer = 2;
                _anim["Attack"].wrapMode = WrapMode.ClampForever;
            }
            if (_anim["Damage_Left"])
            {
                _anim["Damage_Left"].layer = 1;
                _anim["Damage_Left"].wrapMode = WrapMode.Once;
            }
            if (_anim["Damage_Right"])
            {
                _anim["Damage_Right"].layer = 1;
                _anim["Damage_Right"].wrapMode = WrapMode.Once;
            }
            if (_anim["Attacking"])
            {
                _anim["Attacking"].wrapMode = WrapMode.Once;
                _anim["Attacking"].layer = 2;
            }
        }

        //Add shark into the inspector for other creatures to check when they fall out in range.
        PiscusInspectionManager.Instance.piscuses.Add(this);

        CurrentState = BehaviourState.Explore;

        //Biome center is KeyArea, which is the parent of this transform.
        _biomeCenter = new Vector3(transform.parent.position.x, 0, transform.parent.position.z);

        //If the object has been placed in the hierarchy, setup position. Used for Neo saves so player can place creatures and they setup within the biome circle.
        if (transform.localPosition.x == 0 && transform.localPosition.z == 0)
        {
            StartCoroutine(SetupPiscusPosition());
        }
    }

    void OnDestroy()
    {
        // destroyed is true so no state change or player check runs during teardown; player
        // control and bait flags are still released.
        FinishAttack(false, true);
    }

    #endregion

    //Debug to change the shark directly and search for baits.
    void SearchForTargets()
    {
        //If the player doesn't have a bait then the shark doesn't do anything.
        if ((currentTarget == null))
        { return; }

        //Be active when player is close by - else they're 'asleep'
        float distance = (transform.position - _player.transform.position).magnitude;
        // Beyond 60 units from the player the shark does not start circling.
        if (distance > 60)
        {
            return;
        }

        // A circle time of exactly 0 means never circle; -1 means circle without a time limit.
        if(_circleTargetTime == 0)
        {
            return;
        }

        CurrentState = BehaviourState.CircleTarget;
    }

    //When shark receives damage, add shark into the 'speared' or frenzy state.
    public void ApplyDamage(bool speared, float damage)
    {
        //Reset last damage timer
        _lastDamagedTime = 0;

        //Adds a bloody cloud of particles.
        ParticleManager.CreateParticle(ParticleManager.Instance.underwaterBloodHit, transform.position);

        //Apply damage
        _interactiveObject.HealthPoints -= damage;

        if (_anim != null)
        {
            float animTurn = 0;
            // Side of the player relative to the shark picks the left or right hit animation; a
            // nearly straight ahead hit falls back to the left one.
            Vector3 playerDir = transform.InverseTransformPoint(_player.position);
            animTurn = Mathf.Atan2(playerDir.x, playerDir.z);
            if (animTurn < -0.05f && _anim["Damage_Left"])
            {
                _anim.CrossFade("Damage_Left", 0.2f);
            }
            else if (animTurn > 0.05f && _anim["Damage_Right"])
            {
                _anim.CrossFade("Damage_Right", 0.2f);
            }
            else if (_anim["Damage_Left"])
            {
                _anim.CrossFade("Damage_Left", 0.2f);
            }
        }

        // During an attack the hit changes health and animation only; state and speed are left
        // alone.
        if (_currentAttackTarget != null) { return; }

        //If the shark is about to perish, go into flee mode otherwise swim towards the player.
        float healthPercent = _interactiveObject.HealthPoints / _interactiveObject.OriginalHealthPoints;
        // Below 20% health the shark flees at top speed.
        if (healthPercent < 0.2f)
        {
            _adjustedSpeed = _maxSpeed;
            CurrentState = BehaviourState.Flee;
        }
        else
        {
            if (attackHumans)
            {
                if (experimentalBehaviour)
                {
                    // Each hit raises aggression and resets the attack cooldown to _attackRate,
                    // which is enough for AttemptAttack to pass the timing check.
                    _attackMetre += 35;
                }
                else
                {
                    _attackMetre += 30;
                }

                _lastAttack = _attackRate;
            }

            _adjustedSpeed = _maxSpeed;

            // Moves 10 units away from where the player will be next second, using the
            // controller's velocity.
            _movementPosition = Avoid(_player.position + PlayerMovement.Instance.CharacterController.velocity, 10);
            _movementPosition = ClampToBounds(_movementPosition);

            // Half the time a hit fills the meter to 100 and tries an attack at once.
            if (UnityEngine.Random.value < 0.5f && attackHumans)
            {
                _attackMetre = 100;
                AttemptAttack();
            }
        }
    }

    #region Explore Logic

    IEnumerator Explore_EnterState()
    {
        _adjustedSpeed = _minSpeed;

        _curWaypointHeight = _minExploreDepth;
        // The target is cleared and then checked again, so the player's bait is picked back up if
        // it is in range.
        currentTarget = null;
        CheckForPlayer();
        NewExploreWaypoint();
        yield break;
    }

    void Explore_Update()
    {
        // Explore does nothing while a level is loading, not even movement.
        if (LevelLoader.IsLoading)
            return;

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }

        UpdateMovement();
        SearchForTargets();
    }

    #endregion

    #region Target investigation logic

    //This investigate behaviour enables creatures to find non-bait interactable animations that are of interest or previous bait areas.
    public void InspectArea(Vector3 _inspectPos)
    {
        if (CurrentState.Equals(BehaviourState.Explore) || CurrentState.Equals(BehaviourState.InspectTarget))
        {
            if ((_inspectPos - transform.position).magnitude < _inspectRadius)
            {
                //Make sure it's within range of the biome, never leave solo for too long.
                if ((_inspectPos - transform.parent.position).magnitude < 120f)
                {
                    _inspectPos = ClampToBounds(_inspectPos);

                    _inspectionPosition = _inspectPos;
                    inspectingTime = 0;
                    _movementPosition = _inspectionPosition;
                    CurrentState = BehaviourState.InspectTarget;
                }
            }
        }
    }

    IEnumerator InspectTarget_EnterState()
    {
        inspectingTime = 0;
        _movementPosition = _inspectionPosition;
        yield break;
    }

    void InspectTarget_Update()
    {
        _adjustedSpeed = _minSpeed;
        inspectingTime += 1 * Time.deltaTime;

        // Inspection gives up after 60 seconds.
        if (inspectingTime > 60)
        {
            CurrentState = BehaviourState.Explore;
        }

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            _movementPosition = _inspectionPosition;
        }

        //If the distance to the center of the interactive object is less than the circle radius, then go back to explore.
        if ((transform.position - _inspectionPosition).magnitude < _curCircleRadius)
        {
            CurrentState = BehaviourState.Explore;
        }

        // Checked last, so finding a target overrides the return to Explore set above.
        if (currentTarget != null)
        {
            CurrentState = BehaviourState.CircleTarget;
        }

        UpdateMovement();
        SearchForTargets();
    }

    #endregion

    #region Circle Target (bait) behaviour

    IEnumerator CircleTarget_EnterState()
    {
        if(_currentTarget == null)
        {
            CurrentState = BehaviourState.Explore;
            yield break;
        }

        // A point 100 units from the target on the shark's side, at the shark's own height, pulled
        // onto the circle rim. The shark then heads 6 units toward that rim point.
        Vector3 _avoidPos = Avoid(new Vector3(_currentTarget.transform.position.x, transform.position.y, _currentTarget.transform.position.z), 100);
        Vector2 waypointClamp = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _curCircleRadius, new Vector2(_avoidPos.x, _avoidPos.z));
        Vector3 newDir = new Vector3(waypointClamp.x, transform.position.y, waypointClamp.y) - transform.position;

        _movementPosition = transform.position + newDir.normalized * 6;
        _movementPosition = ClampToBounds(_movementPosition);
        yield break;
    }

    void CircleTarget_Update()
    {
        if (experimentalBehaviour)
        {
            // The radius moves from _circleRadius toward _triggerSize as health drops. With 15 and
            // 10 at half health it is 15 + (10 - 15) * 0.5 = 12.5.
            _curCircleRadius = _circleRadius + ((_triggerSize - _circleRadius) * (1 - (_interactiveObject.HealthPoints / _interactiveObject.OriginalHealthPoints)));
        }
        else
        {
            _curCircleRadius = _circleRadius;
        }

        // -1 turns off the time limit. Otherwise the shark leaves after _circleTargetTime seconds
        // of circling.
        if (_circleTargetTime != -1)
        {
            if (_currentCircleTime > _circleTargetTime)
            {
                _currentCircleTime = 0;

                _adjustedSpeed = _minSpeed;
                CurrentState = BehaviourState.Flee;
                return;
            }

            //Else increment timer.
            _currentCircleTime += Time.deltaTime;
        }

        if (_currentTarget == null)
        {
            CurrentState = BehaviourState.Explore;
        }
        else
        {
            if(experimentalBehaviour && _currentTarget != null)
            {
                // Time the player spends on the ground adds up; 15 seconds in a row ends the
                // chase. Leaving the ground resets it.
                if (_currentTarget.transform == _player && PlayerMovement.Instance.terrainGrounded)
                {
                    _targetOutOfReachTime += Time.deltaTime;

                    //If the player runs off on the terrain, creature will step out of agro.
                    if(_targetOutOfReachTime >= 15)
                    {
                        _targetOutOfReachTime = 0;
                        _adjustedSpeed = _minSpeed;
                        CurrentState = BehaviourState.Flee;
                        return;
                    }
                }
                else
                {
                    _targetOutOfReachTime = 0;
                }
            }

            // Angle between the target's facing and the direction to the shark. Over 60 degrees
            // means the shark is off to the side or behind. For targets that are not the player it
            // is forced to 100, so they always count as behind.
            float dot = Vector3.Angle(_currentTarget.transform.forward, transform.position - _currentTarget.transform.position);
            if (_currentTarget.transform != _player)
            {
                dot = 100;
            }

            if (_distanceToMovePos < _waypointArrivalDist)
            {
                // The meter is clamped only when a waypoint is reached, so between waypoints it
                // can pass 100.
                _attackMetre = Mathf.Clamp(_attackMetre, 0, 100);

                if (experimentalBehaviour)
                {
                    if (dot > 60)
                    {
                        //If the player is more up in the water column, speed the shark up to get it faster and chase them.
                        _adjustedSpeed = Mathf.Clamp(_minSpeed + (Mathf.Clamp01((_maxSpeed - _minSpeed) * (_attackMetre / 100)) + PlayerMovement.Instance.CharacterController.velocity.magnitude), _minSpeed, _maxSpeed);
                    }
                    else
                    {
                        _adjustedSpeed = Mathf.Clamp(_minSpeed + (Mathf.Clamp01((_maxSpeed - _minSpeed) * (_attackMetre / 100))), _minSpeed, _maxSpeed);
                    }
                }
                else
                {
                    if (dot > 60)
                    {
                        //If the player is more up in the water column, speed the shark up to get it faster and chase them.
                        _adjustedSpeed = Mathf.Clamp(_minSpeed + (_attackMetre / 10) + PlayerMovement.Instance.CharacterController.velocity.magnitude, _minSpeed, _maxSpeed);
                    }
                    else
                    {
                        _adjustedSpeed = Mathf.Clamp(_minSpeed + (_attackMetre / 10), _minSpeed, _maxSpeed);
                    }
                }
                

                // With _randCircleFreq 0.5, half of the waypoints are random points 1.5 times the
                // radius from the target.
                if (UnityEngine.Random.value < _randCircleFreq)
                {
                    float randomDir = UnityEngine.Random.value < 0.5f ? 1 : -1;
                    Vector3 dir = Vector3.Lerp(transform.forward, UnityEngine.Random.insideUnitSphere * randomDir, 0.4f);

                    _movementPosition = _currentTarget.transform.position + (dir * _curCircleRadius * 1.5f);
                    _movementPosition = ClampToBounds(_movementPosition);
                }
                else
                {
                    Vector3 _avoidPos = transform.position + transform.forward * 6;
                    Vector2 waypointClamp = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _curCircleRadius, new Vector2(_avoidPos.x, _avoidPos.z));
                    // Height eases toward the target's height each frame instead of jumping to it.
                    _movementPosition = new Vector3(waypointClamp.x, Mathf.Lerp(_movementPosition.y, _currentTarget.transform.position.y, 8 * Time.deltaTime), waypointClamp.y);
                    _movementPosition = ClampToBounds(_movementPosition);
                }
            }

            // Above the water line the meter drains at _aggression per second; below it, it only
            // rises.
            if(_currentTarget.transform.position.y > 0)
            {
                //Bait is not under the water column.
                if(_attackMetre > 0)
                {
                    _attackMetre -= _aggression * Time.deltaTime;
                }
            }
            else
            {
                //Bait is under the water column.
                if (_attackMetre < 101)
                {
                    if (_currentTarget.transform == _player && attackHumans)
                    {
                        if (dot > 60)
                        {
                            if (experimentalBehaviour)
                            {
                                _attackMetre += (_aggression) * Time.deltaTime;
                            }
                            else
                            {
                                _attackMetre += (_aggression * 2) * Time.deltaTime;
                            }

                            
                        }
                        else
                        {
                            if (experimentalBehaviour)
                            {
                                _attackMetre += (_aggression * 0.3f) * Time.deltaTime;
                            }
                            else
                            {
                                _attackMetre += (_aggression * 0.5f) * Time.deltaTime;
                            }
                        }
                    }
                    else if (_currentTarget.transform != _player)
                    {
                        if (dot > 60)
                        {
                            if (experimentalBehaviour)
                            {
                                _attackMetre += (_aggression) * Time.deltaTime;
                            }
                            else
                            {
                                _attackMetre += (_aggression * 2) * Time.deltaTime;
                            }
                        }
                        else
                        {
                            if (experimentalBehaviour)
                            {
                                _attackMetre += (_aggression * 0.3f) * Time.deltaTime;
                            }
                            else
                            {
                                _attackMetre += (_aggression * 0.5f) * Time.deltaTime;
                            }
                        }
                    }
                }
            }

            // Still runs every frame at 100 or more; AttemptAttack holds it back with its own
            // checks.
            if(_attackMetre >= 100)
            {
                AttemptAttack();
            }

            //Slow down the shark if the player has stopped swimming
            if(experimentalBehaviour)
            {
                // Within 3 units of the target the shark slows and moves 5 units away from the
                // player, even when the target is a bait.
                if ((transform.position - _currentTarget.transform.position).magnitude < 3)
                {
                    _adjustedSpeed = _minSpeed;
                    _movementPosition = Avoid(_player.position, 5);
                    _movementPosition = ClampToBounds(_movementPosition);
                }
            }

            UpdateMovement();
            
        }
    }

    #endregion

    #region Attack Target logic - Jaw

    //Checks if the shark needs to actually attack
    void AttemptAttack()
    {
        if(currentTarget == null)
        {
            return;
        }

        //Another shark is already attacking this bait
        if(_currentTarget.beingPursude)
        {
            return;
        }

        //If not enough time has elapsed from the last attack - don't attack
        //Or if the target is above the water column.
        if(_lastAttack < _attackRate
            || _currentTarget.transform.position.y > 0)
        {
            return;
        }

        //Turning angle of the shark, must be facing forward to execute behaviour
        float dot = Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position);
        // The target must be within 100 degrees of the shark's nose.
        if (dot > 100)
        {
            return;
        }

        RaycastHit hit;
        Vector3 dir = _currentTarget.transform.position - transform.position;

        bool attack = true;
        if (Physics.SphereCast(transform.position, _piscusBoundsSize, dir, out hit, dir.magnitude, _attackingCollisionLayermask))
        {
            // Hits on the target or on the shark itself don't block the attack; any other hit
            // does.
            if (hit.collider.gameObject.transform != _currentTarget.transform && hit.collider.gameObject.transform != transform)
            {
                attack = false;
            }
        }

        if (attack)
        {
            // Only the player is attacked here; clear shots at other baits start nothing.
            if(_currentTarget.transform == _player)
            {
                _currentTarget.beingPursude = true;
                _currentAttackTarget = _currentTarget;

                CurrentState = BehaviourState.AttackPlayer;
            }
        }
    }

    //Gets ready
    IEnumerator AttackPlayer_EnterState()
    {
        if(_currentTarget == null)
        {
            FinishAttack();
            yield break;
        }

        // Heads to where the player will be in one second, with the ceiling at the surface line.
        _movementPosition = _currentTarget.transform.position + _currentTarget.GetComponent<CharacterController>().velocity;
        _movementPosition = ClampToBounds(_movementPosition, false);
        yield break;
    }

    //Once the mouth has reached near the target, either attack or give another chance to catch them.
    //The number of chances is controlled by massive chance property.
    void AttackPlayer_Update()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            return;
        }

        // Top speed plus the player's own speed, so a fleeing player can still be caught.
        _adjustedSpeed = _maxSpeed + _currentTarget.GetComponent<CharacterController>().velocity.magnitude;

        float dot = Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position);
        // The bite animation starts within 5 units of the mouth, before the strike check at 3
        // units.
        if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 5f)
        {
            //Do bite animation
            if (_anim != null && _anim["Attack"])
            {
                _anim.CrossFade("Attack");
                _anim["Attack"].enabled = true;
            }
        }

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 3f)
            {
                // Within 3 units and less than 90 degrees off the nose, the strike lands;
                // otherwise the attack ends without damage.
                if (dot < 90)
                {
                    //Bait has been taken, let player know.
                    if (currentTarget != null)
                    {
                        currentTarget.BaitAttacked();
                    }

                    // A grab only happens if a mouth hold point is set; otherwise every hit is a
                    // nip.
                    if (UnityEngine.Random.value < _attackEventChance && _mouthPlayerPosition)
                    {
                        CurrentState = BehaviourState.AttackingPlayer;
                    }
                    else
                    {
                        AttackPlayerNudge();
                    }
                }
                else
                {
                    FinishAttack();
                }
            }
            else
            {
                FinishAttack();
            }
        }

        UpdateMovement();
    }

    IEnumerator AttackPlayer_ExitState()
    {
        // Moving into the grab keeps the attack running; any other exit ends it.
        if (!CurrentState.Equals(BehaviourState.AttackingPlayer))
        {
            FinishAttack();
        }
        yield break;
    }

    //If the shark randomly fails to grab the player, it will still be in aggro and try again until all of the assigned randomn motions are over.
    void AttackPlayerNudge()
    {
        //Double-check on null reference.
        if (_currentTarget == null)
        {
            FinishAttack();
            return;
        }

        if (UnityEngine.Random.value < 0.1f)
        {
            PlayerStatistics.Instance.ApplyStatusEffect(StatusEffect.BLEEDING);
        }

        PlayerStatistics.Instance.ApplyDamage(_attackDamage, "Shark_nip");

        //This has completed the attack event, just go back to normal behaviour.
        FinishAttack(true);
    }

    //If the massive shark chance happens, clamp the player into a transform and then perform the animation prescribed along the animation curve (replaces the droop curve)
    IEnumerator AttackingPlayer_EnterState()
    {
        _attackingTime = 0;
        _attackSetup = false;

        if(_currentTarget == null)
        {
            FinishAttack();
            yield break;
        }

        _playerEngaged = true;
        // IsBusy is a counter, so each increment here must be matched by a decrement in
        // PlayerAttackRecover.
        PlayerMovement.Instance.IsBusy++;

        //Attack - and get the player to enter a non regain/moving motion.
        MouseLook.Instance.enabled = false;

        // During this second _attackSetup is false, so Update keeps the player pinned to the mouth
        // while the camera looks at it.
        yield return new WaitForSeconds(1);

        // The player is moved up by half its controller height from the hold point, so its centre
        // sits in the mouth.
        _currentTarget.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (PlayerMovement.Instance.CharacterController.height / 2);
        _currentTarget.transform.rotation = _mouthPlayerPosition.transform.rotation;

        //Play attacking animation (for motion)
        if (_anim != null && _anim["Attacking"] && _anim["Attack"])
        {
            _anim["Attacking"].enabled = true;
            _anim.CrossFade("Attacking");
            _anim["Attack"].enabled = false;
        }

        PlayerAudioManager.Instance.PlaySound(PlayerAudioManager.Instance.sharkAttack);

        GameObject blood = ParticleManager.CreateParticle(ParticleManager.Instance.piscusAttackBlood, _mouthPlayerPosition.position + _mouthPlayerPosition.transform.up * 0.7f);
        if (blood)
            blood.transform.parent = _currentTarget.transform;

        PlayerStatistics.Instance.ApplyStatusEffect(StatusEffect.BLEEDING);

        //Setup the point to move towards when the animations are complete.
        float randomDir = UnityEngine.Random.value < 0.5f ? 1 : -1;
        Vector3 dir = Vector3.Lerp(transform.forward, UnityEngine.Random.insideUnitSphere * randomDir, 0.4f);

        // After the grab the shark heads for a point well ahead, 5 units down and 5 along world
        // forward.
        _movementPosition = transform.position + (dir * _waypointDistance) + -Vector3.up * 5 + Vector3.forward * 5;
        _movementPosition = ClampToBounds(_movementPosition, false);

        PlayerStatistics.Instance.ApplyDamage(_mainAttackDamage, "Shark");

        _attackSetup = true;
    }

    //Attack animation sequence done to the player depending on where the drooping animation curve is valued between 1 to 0.
    void AttackingPlayer_Update()
    {
        if(_currentTarget == null)
        {
            FinishAttack();
            return;
        }
        else if (!_attackSetup)
        {
            CameraMovement.Instance.LookAtPosition(_mouthPosition.position, 4, 8);
            _currentTarget.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (PlayerMovement.Instance.CharacterController.height / 2);
            _movementPosition = ClampToBounds(_movementPosition, false);
            UpdateMovement();
            return;
        }
      
        _adjustedSpeed = _minSpeed;

        _attackingTime += 1 * Time.deltaTime;

        //Move the player around the area whilst they are being attacked
        _currentTarget.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (PlayerMovement.Instance.CharacterController.height / 2);

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }

        // The player is held for 6 seconds after setup, then released and the bait is destroyed.
        if (_attackingTime > 6)
        {
            //The player has been let go.
            _attackingTime = 0;
            FinishAttack(true);
        }

        UpdateMovement();
    }

    IEnumerator AttackingPlayer_ExitState()
    {
        // Leaving this state always ends the attack, even if the timer has not run out.
        FinishAttack();
        yield break;
    }

    void PlayerAttackRecover()
    {
        _player.GetComponent<PiscusBait>().beingPursude = false;

        PlayerMovement.Instance.IsBusy--;
        MouseLook.Instance.enabled = true;
    }

    void FinishAttack(bool _completed = false, bool destroyed = false)
    {
        // Resetting the cooldown to 0 means the next attack needs the full _attackRate seconds of
        // movement updates.
        _lastAttack = 0;
        _attackMetre = 0;

        _attackSetup = false;
        if (_anim != null && _anim["Attacking"] && _anim["Attack"])
        {
            _anim["Attack"].enabled = false;
            _anim["Attacking"].enabled = false;
        }

        // Releases the player only when a grab had taken hold, so IsBusy is never decremented
        // without a matching increment.
        if (_playerEngaged)
        {
            PlayerAttackRecover();
        }

        if(_currentAttackTarget)
        {
            _currentAttackTarget.beingPursude = false;
            _currentAttackTarget = null;
        }

        _adjustedSpeed = _maxSpeed;

        // State changes are skipped during destruction.
        if(!destroyed)
        {
            if (_currentTarget == null)
            {
                CurrentState = BehaviourState.Explore;
            }
            else
            {
                CurrentState = BehaviourState.CircleTarget;
            }
        }

        if(_currentTarget != null)
        {
            _movementPosition = transform.position + transform.forward * 6;
            _movementPosition = ClampToBounds(_movementPosition);
        }

        if (_currentTarget != null)
        {
            _currentTarget.beingPursude = false;
            if (_completed)
                _currentTarget.BaitDestroy();
        }

        // The target is always cleared, then CheckForPlayer may pick up the player's bait again.
        _currentTarget = null;

        _playerEngaged = false;

        if(!destroyed)
        {
            CheckForPlayer();
        }

    }


    #endregion

    #region Flee Behaviour

    //Other creatures can trigger the shark to flee if they eat within the same direction range of the shark - eg. fishing nets etc
    public void FleeFromPredator(Transform trans)
    {
        _fleeAwayFrom = trans;
        _adjustedSpeed = _maxSpeed;
        CurrentState = BehaviourState.Flee;
    }

    IEnumerator Flee_EnterState()
    {
        // With no target and no predator set, the shark explores instead of fleeing.
        if (_currentTarget == null && _fleeAwayFrom == null)
        {
            CurrentState = BehaviourState.Explore;
            yield break;
        }

        // The current target is only a fallback when no predator was given.
        if(_fleeAwayFrom == null)
        {
            _fleeAwayFrom = _currentTarget.GetComponent<Transform>();
        }      

        _movementPosition = Avoid(_fleeAwayFrom.position);

        _movementPosition = ClampToBounds(_movementPosition);

        yield break;
    }

    void Flee_Update()
    {
        if(_fleeAwayFrom == null)
        {
            CurrentState = BehaviourState.Explore;
        }
        else
        {
            if (_distanceToMovePos < _waypointArrivalDist)
            {              
                _movementPosition = Avoid(_fleeAwayFrom.position);

                _movementPosition = ClampToBounds(_movementPosition);
            }

            //If the distance trigger allows, fly away then change back to en explore state.
            if ((transform.position - _fleeAwayFrom.position).magnitude > _inspectRadius)
            {
                _fleeAwayFrom = null;
                CurrentState = BehaviourState.Explore;
            }

            UpdateMovement();
        }
    }

    //Sharks flee back into the vicinity of the biome, the center of the biome.
    IEnumerator FleeBiome_EnterState()
    {
        _adjustedSpeed = _minSpeed;

        _fleeBiomePosition = _biomeCenter;
        _fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
        _movementPosition = _fleeBiomePosition;

        yield break;
    }

    //If the position is within the biome, just go back to exploring, otherwise keep moving towards the center of the biome.
    void FleeBiome_Update()
    {
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            // A reached waypoint while still outside the biome just aims at the centre again.
            if((transform.position - _biomeCenter).magnitude > _biomeSize)
            {

                _fleeBiomePosition = _biomeCenter;
                _fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
            }
            else
            {
                CurrentState = BehaviourState.Explore;
            }

            _movementPosition = _fleeBiomePosition;
        }

        UpdateMovement();
    }

    #endregion

    #region main movement behaviours

    //Tracks the active state and updates the movement of the shark each time based on physics, and evaluation of the current position to next 
    //position by using a lerp rotation + physics addition.
    void UpdateMovement()
    {
        // The target is refreshed every movement update, so only the player's bait can stay
        // targeted across frames.
        CheckForPlayer();

        if(debug)
        {
            DebugCurrentState = (BehaviourState)CurrentState;
            Debug.DrawRay(transform.position, _movementPosition - transform.position, Color.green);
            Debug.DrawRay(transform.position, _biomeCenter - transform.position, Color.red);
        }

        //Increment attacking timer.
        if (_lastAttack <= _attackRate)
        {
            _lastAttack += Time.deltaTime;
        }

        //Adjusts to break on sharp corners or travel in direction faster to produce smoother animation
        DynamicCollision();

        //Adjusts the forward speed of the shark based on breaking to underline object or to speedup.
        if (_breaking)
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, _minSpeed, Time.deltaTime * 2);
        }
        else
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2);
        }

        // Turn rate grows with speed: at 6 units per second the blend is 3 times deltaTime.
        _rigidBody.MoveRotation(Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_movementPosition - transform.position), _currentSpeed / 2 * Time.deltaTime));
        Vector3 _movement = transform.forward * _currentSpeed * Time.deltaTime;
        _rigidBody.MovePosition(transform.position + _movement);
        _distanceToMovePos = (transform.position - _movementPosition).magnitude;

        //If the shark is stuck on a spot for 10 seconds, go to a new waypoint.
        if (_distanceToMovePos < 5)
        {
            _wayPointStuckTime += 1 * Time.deltaTime;
        }
        else
        {
            _wayPointStuckTime = 0;
        }

        // After 10 seconds within 5 units of the waypoint, the distance is forced to 0 so the
        // state picks a new one next frame.
        if(_wayPointStuckTime > 10)
        {
            _wayPointStuckTime = 0;
            _distanceToMovePos = 0;
        }

        if(_anim != null)
        {
            float animTurn = 0;
            Vector3 xDir = transform.InverseTransformPoint(_movementPosition);
            // animTurn starts at 0 each call, so this gives only a small part of the real angle.
            animTurn = Mathf.Lerp(animTurn, Mathf.Atan2(xDir.x, xDir.z), 4 * Time.deltaTime);

            if (animTurn < -0.05f && _anim["Swimming_Left"])
            {
                _anim["Swimming_Left"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming_Left", 0.4f);
            }
            else if (animTurn > 0.05f && _anim["Swimming_Right"])
            {
                _anim["Swimming_Right"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming_Right", 0.4f);
            }
            else
            {
                _anim["Swimming"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming", 0.4f);
            }  
        }
    }

    void Speared_Update()
    {
        float healthPercent = _interactiveObject.HealthPoints / _interactiveObject.OriginalHealthPoints;
        // Speed drops with health: at half health it is half of max.
        _adjustedSpeed = _maxSpeed * healthPercent;
        _interactiveObject.HealthPoints -= 0.25f * Time.deltaTime;
        // At zero health Damage(0) is called each frame while this state lasts.
        if (_interactiveObject.HealthPoints <= 0)
            _interactiveObject.Damage(0);

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            //Avoid waypoint around the player based on the health percentage
            if(UnityEngine.Random.value < 0.2f)
                _movementPosition = Avoid(_player.transform.position);
            else
                _movementPosition = Avoid(_player.transform.position + new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5)));
            _movementPosition = ClampToBounds(_movementPosition);
        }

        // The speared state ends once the shark is more than 50 units from the player.
        if((transform.position - _player.transform.position).magnitude > 50)
        {
            CurrentState = BehaviourState.Explore;
        }

        UpdateMovement();
    }

    IEnumerator Speared_EnterState()
    {
        _adjustedSpeed = _maxSpeed;

        //Avoid waypoint around the player.
        _movementPosition = Avoid(_player.transform.position);

        _movementPosition = ClampToBounds(_movementPosition);
        yield break;
    }

    #endregion
}
