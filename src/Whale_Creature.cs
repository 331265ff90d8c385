/*
 * Moves a swimming creature around an area of radius _biomeSize centred on where it started, using
 * BehaviourState values with matching <State>_EnterState and <State>_Update methods. The update
 * paths drive the Rigidbody through UpdateMovement, which eases speed, avoids obstacles, turns
 * toward _movementPosition, advances the spray and noise timers, and fades audio and effects near
 * the surface. Explore wanders between random waypoints until the player comes within 75 units
 * inside the area. InspectTarget then closes in and CircleTarget orbits, with random idles, dives
 * and rolls, and a switch to Flee after 240 s of interaction time. Leaving the area forces
 * FleeBiome.
 */
using UnityEngine;
using System.Collections;

public class Whale_Creature : StateMachine<Whale_Creature>
{
    #region Inspector Variables
    [SerializeField] private bool debug;
    [SerializeField] private LayerMask _collisionLayermask;
    [SerializeField] private Whale_TailForce _whaleTailForce;
    [SerializeField, Prinelix.PREFAB_PROCESSOR_GetComponent] private AudioSource _audio;
    #endregion
    #region Non-Inspector Variables
    Vector3 _biomeCenter;
    /// <summary>
    /// Radius of the roaming area around _biomeCenter. DynamicCollision forces FleeBiome beyond it,
    /// SearchForTargets ignores a player outside it, and SetupWhalePosition samples within this
    /// distance on x and z.
    /// </summary>
    float _biomeSize = 200;
    Vector3 _fleeBiomePosition;

    float _minSpeed = 1.2f;
    float _maxSpeed = 2.5f;
    /// <summary>
    /// _adjustedSpeed is the target each state sets on entry. UpdateMovement eases _currentSpeed
    /// toward it, or toward _minSpeed while braking.
    /// </summary>
    float _adjustedSpeed;
    float _currentSpeed;

    float _minExploreDepth = -15f;
    float _waypointDistance = 30f;
    /// <summary>
    /// Lower Y bound used by ClampToBounds. It stays at -1 until Explore is first entered, which
    /// lowers it to _minExploreDepth.
    /// </summary>
    float _curWaypointHeight = -1;
    float _whaleBoundSize = 1;
    float _waypointArrivalDist = 4f;
    float _circleRadius = 20;

    /// <summary>
    /// Spray fires once _lastSpitTime exceeds _nextSpitTime. Both start at 60, so the first spray
    /// is due just after 60 s of movement time, and afterwards the gap is an integer from 15 to 59
    /// s.
    /// </summary>
    float _lastSpitTime = 60f;
    float _nextSpitTime = 60f;
    float _inspectingTime = 0f;

    /// <summary>
    /// Noise plays once _lastWhaleNoise exceeds _nextWhaleNoise: first after about 59 s, then every
    /// 80 to 449 s.
    /// </summary>
    float _lastWhaleNoise = 1;
    float _nextWhaleNoise = 60f;

    [SerializeField, Prinelix.PREFAB_PROCESSOR_GetComponent] private Rigidbody _rigidBody;
    [SerializeField, Prinelix.PREFAB_PROCESSOR_GetComponent] CapsuleCollider _capsuleCollider;
    Transform _playerTransform;
    Vector3 _inspectionPosition;
    Vector3 _movementPosition;

    float _distanceToMovePos;
    GameObject _inspectTarget;

    [SerializeField] BehaviourState DebugCurrentState;
    public enum BehaviourState
    {
        Idle,
        Explore,
        CircleTarget,
        InspectTarget,
        Flee,
        FleeBiome
    }
    [SerializeField] Animation _anim;
    [SerializeField] Transform _airhole;
    [SerializeField] ParticleSystem _tailWaterSpray;

    [SerializeField] AudioClip _triggerAudio;
    /// <summary>
    /// Counts movement time up to just past 1800 s. SearchForTargets only calls PlayWhaleNoise once
    /// this reaches 1800.
    /// </summary>
    float _lastTriggerAudio;
    [SerializeField] AudioClip _spitAudio;
    [SerializeField] ParticleSystem _spitParticle;

    /// <summary>
    /// Seconds spent overlapping terrain. DynamicCollision resets it only when it relocates the
    /// whale, so the 5 s limit counts total rather than consecutive time.
    /// </summary>
    float _underTerrainTime;
    float _playerInteractionTime;
    bool _exploring = false;
    float _curIdleTime;
    float _maxIdleTime;
    bool _breaking;
    #endregion

    private void Start()
    {
        debug = false;
        _audio.volume = 0;
        _playerTransform = Singleton<PlayerMovement>.Instance.transform;
        // Sphere radius for the forward obstacle cast. Scaled by 0.75, it is also used for the
        // terrain overlap test and the top of the clamp range.
        _whaleBoundSize = _capsuleCollider.radius * 1.5f;
        if(_anim != null)
        {
            // Dive and RollOver play on layer 1 with ClampForever, so they hold their last frame
            // over the layer 0 Swim crossfade instead of looping.
            _anim.wrapMode = WrapMode.PingPong;
            _anim["Dive"].wrapMode = WrapMode.ClampForever;
            _anim["RollOver"].wrapMode = WrapMode.ClampForever;
            _anim["RollOver"].speed = 0.3f;
            _anim["Dive"].layer = 1;
            _anim["RollOver"].layer = 1;
        }

        
        CurrentState = BehaviourState.Explore;
        _biomeCenter = transform.position;
    }

    IEnumerator SetupWhalePosition()
    {
        //Reposition the whale to a clear spot, check the area and retry if area is occupied by terrain
        int iterations = 0;
        while (true)
        {
            // Samples a point up to _biomeSize away on x and z around the current position, not
            // _biomeCenter, 50 units up, and casts a radius-4 sphere down onto the collision
            // layers.
            Vector3 raycastPos = transform.position + new Vector3(Random.Range(-_biomeSize, _biomeSize), 50, Random.Range(-_biomeSize, _biomeSize));
            RaycastHit hit;
            if (Physics.SphereCast(raycastPos, 4, -Vector3.up, out hit, Mathf.Infinity, _collisionLayermask))
            {
                // Only ground below y -5 is accepted. A hit at y -30 places the whale at y -15
                // (_minExploreDepth), while a hit at y -8 places it 5 above, at y -3.
                if (hit.point.y < -5)
                {
                    //Float the whale
                    if (hit.point.y < _minExploreDepth)
                    {
                        transform.position = new Vector3(hit.point.x, _minExploreDepth, hit.point.z);
                    }
                    else
                    {
                        transform.position = hit.point + Vector3.up * 5f;
                    }
                    yield break;
                }
            }
            //Safeguard against potentially infinite loop
            if (++iterations > 20)
            {
                Destroy(this.gameObject);
                yield break;
            }
            yield return null;
        }
    }

    /////////////////////
    //Idle State
    /////////////////////

    IEnumerator Idle_EnterState()
    {
        _adjustedSpeed = 0.2f;
        _curIdleTime = 0;
        // Integer Random.Range excludes the upper bound, so idling lasts 5 to 29 s before
        // CircleTarget resumes.
        _maxIdleTime = Random.Range(5, 30);
        yield break;
    }

    void Idle_Update()
    {
        _playerInteractionTime += Time.deltaTime;
        _curIdleTime += Time.deltaTime;
        if (_lastSpitTime > _nextSpitTime)
        {
            Spray();
        }

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }

        UpdateMovement();

        if (_curIdleTime > _maxIdleTime)
        {
            CurrentState = BehaviourState.CircleTarget;
        }
    }

    /////////////////////
    //Explore State
    /////////////////////

    IEnumerator Explore_EnterState()
    {
        _adjustedSpeed = _minSpeed;
        _exploring = true;
        _curWaypointHeight = _minExploreDepth;
        _inspectTarget = null;
        NewExploreWaypoint();
        yield break;
    }

    void Explore_Update()
    {
        if (LevelLoader.IsLoading) return;

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }

        UpdateMovement();

        SearchForTargets();
    }

    IEnumerator Explore_ExitState()
    {
        _exploring = false;
        yield break;
    }

    void SearchForTargets()
    {
        if (_exploring)
        {
            float distFromWhale = (transform.position - _playerTransform.position).magnitude;
            // Both tests must pass: the player within 75 units of the whale and within _biomeSize
            // of the area centre.
            if (distFromWhale < 75 && (_biomeCenter - _playerTransform.position).magnitude < _biomeSize)
            {
                _inspectTarget = _playerTransform.gameObject;
                if (_triggerAudio != null && _lastTriggerAudio >= 1800)
                {
                    PlayWhaleNoise();
                }
                InspectArea(_playerTransform.position);
            }
        }
    }

    void InspectArea(Vector3 _inspectPos)
    {
        if (CurrentState.Equals(BehaviourState.CircleTarget)) return;

        _playerInteractionTime = 0;
        // Integer offsets from -15 to 14 on x and z scatter the inspection point around the
        // player. ClampToBounds then limits only its height.
        _inspectPos = ClampToBounds(_inspectPos + new Vector3(Random.Range(-15, 15), 0, Random.Range(-15, 15)));
        _inspectionPosition = _inspectPos;
        _inspectingTime = 0;
        _movementPosition = _inspectionPosition;
        CurrentState = BehaviourState.InspectTarget;
    }

    /////////////////////
    //InspectTarget State
    /////////////////////

    IEnumerator InspectTarget_EnterState()
    {
        _adjustedSpeed = _maxSpeed;
        _inspectingTime = 0;
        _movementPosition = _inspectionPosition;
        yield break;
    }

    void InspectTarget_Update()
    {
        _inspectingTime += (1f * Time.deltaTime);

        if (_inspectingTime > 120f)
        {
            CurrentState = BehaviourState.Explore;
        }

        if (_distanceToMovePos < _waypointArrivalDist)
        {
            _movementPosition = _inspectionPosition;
        }
        // Circling starts within _circleRadius of the inspection point, not of the player.
        if ((transform.position - _inspectionPosition).magnitude < _circleRadius)
        {
            CurrentState = BehaviourState.CircleTarget;
        }
        UpdateMovement();
    }

    /////////////////////
    //CircleTarget State
    /////////////////////

    IEnumerator CircleTarget_EnterState()
    {
        _adjustedSpeed = _minSpeed;
        if(_inspectTarget == null)
        {
            CurrentState = BehaviourState.Explore;
            yield break;
        }
        // Zeroing the distance makes the first CircleTarget_Update pick a new point at once.
        _distanceToMovePos = 0;
        yield break;
    }

    void CircleTarget_Update()
    {
        _playerInteractionTime += Time.deltaTime;
        // Only InspectArea resets this, and it also grows while idling, so Idle and CircleTarget
        // together count toward the 240 s flee limit.
        if(_playerInteractionTime > 240f)
        {
            CurrentState = BehaviourState.Flee;
        }
        if(_inspectTarget == null)
        {
            CurrentState = BehaviourState.Explore;
        }
        else
        {
            if (_distanceToMovePos < _waypointArrivalDist)
            {
                // Each branch draws its own Random.value. With the airhole high enough, the
                // chances per arrival are 10% idle, then 0.9 × 4% = 3.6% dive, then about 1.7%
                // roll; otherwise the whale keeps circling.
                float airPos = _airhole.transform.position.y;
                //Idle Chance
                if (Random.value < 0.1f && airPos >= -2)//Idle Time
                {
                    CurrentState = BehaviourState.Idle;
                }
                //Dive Chance
                else if (Random.value < 0.04f && airPos >= 0)
                {
                    _movementPosition = transform.position + transform.forward * 6 + -transform.up * 20;
                    _movementPosition = ClampToBounds(_movementPosition);
                    Dive();
                }
                //Roll Chance
                else if(Random.value < 0.02f && airPos >= 0)
                {
                    _movementPosition = transform.position + transform.forward * 6;
                    _movementPosition = ClampToBounds(_movementPosition);
                    RollOver();
                }
                //Circling
                else
                {
                    // The point 6 units ahead is pulled onto the 20-unit circle around the target
                    // if it lies outside it, and its height eases toward the target's height. This
                    // runs only on arrival, so each Lerp step uses a single frame's delta time.
                    Vector3 _circlePoint = transform.position + transform.forward * 6;
                    Vector2 _NewPoint = ClampPositionToCircle(new Vector2(_inspectTarget.transform.position.x, _inspectTarget.transform.position.z), _circleRadius, new Vector2(_circlePoint.x, _circlePoint.z));
                    _movementPosition = new Vector3(_NewPoint.x, Mathf.Lerp(_movementPosition.y, _inspectTarget.transform.position.y, 8 * Time.deltaTime), _NewPoint.y);
                    _movementPosition = ClampToBounds(_movementPosition);
                }
            }
            if (_lastSpitTime > _nextSpitTime)
            {
                Spray();
            }
            UpdateMovement();
        }
    }

    /////////////////////
    //Flee State
    /////////////////////

    IEnumerator Flee_EnterState()
    {
        _adjustedSpeed = _maxSpeed;
        // Flee always starts with a dive toward a point 6 ahead and 20 down, even when it then
        // falls back to Explore for a missing target.
        _movementPosition = transform.position + transform.forward * 6 + -transform.up * 20;
        _movementPosition = ClampToBounds(_movementPosition);
        Dive();

        if (_inspectTarget == null)
        {
            CurrentState = BehaviourState.Explore;
            yield break;
        }
        yield break;
    }

    void Flee_Update()
    {
        if (_inspectTarget == null)
        {
            CurrentState = BehaviourState.Explore;
        }
        else
        {
            if (_distanceToMovePos < _waypointArrivalDist)
            {
                // Avoid puts the next point 100 units straight away from the target, and Flee ends
                // once the whale is more than 100 units from it.
                _movementPosition = Avoid(_inspectTarget.transform.position, 100f);
                _movementPosition = ClampToBounds(_movementPosition);
            }
            if ((transform.position - _inspectTarget.transform.position).magnitude > 100f)
            {
                CurrentState = BehaviourState.Explore;
            }
            UpdateMovement();
        }
    }

    /////////////////////
    //FleeBiome State
    /////////////////////

    IEnumerator FleeBiome_EnterState()
    {
        _adjustedSpeed = _minSpeed;
        // The far point lies on the ray from the centre through the whale, so moving away from it
        // means moving 6 units back toward the centre. This step does not set _movementPosition,
        // so the whale first finishes its current leg and adopts this point on arrival.
        _fleeBiomePosition = Avoid(_biomeCenter + (transform.position - _biomeCenter).normalized * 1000, 6);
        _fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
        yield break;
    }

    void FleeBiome_Update()
    {
        if(_distanceToMovePos < _waypointArrivalDist)
        {
            // On each arrival the point is recomputed while the whale is still outside. Once it is
            // back within _biomeSize, the state returns to Explore.
            if((transform.position - _biomeCenter).magnitude > _biomeSize )
            {
                _fleeBiomePosition = Avoid(_biomeCenter + (transform.position - _biomeCenter).normalized * 1000, 6);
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

    void Dive()
    {
        // Dive sprays only when due, while RollOver always tries. Both are still limited by
        // Spray's airhole height test.
        if(_lastSpitTime > _nextSpitTime)
        {
            Spray();
        }
        if(_anim != null)
        {
            _anim.CrossFade("Dive", 0.5f);
        }
        // The push runs as a coroutine on this component and lands 4 s later, wherever the tail is
        // by then.
        StartCoroutine(_whaleTailForce.DiveForce());
    }

    void RollOver()
    {
        Spray();
        if(_anim != null)
        {
            _anim.CrossFade("RollOver", 0.5f);
        }
        StartCoroutine(_whaleTailForce.DiveForce());
    }

    void Spray()
    {
        if(_airhole.position.y >= -0.25f)
        {
            _nextSpitTime = Random.Range(15, 60);
            _lastSpitTime = 0;
            _spitParticle.Play(true);
            _audio.PlayOneShot(_spitAudio, 1);
        }
    }

    void PlayWhaleNoise()
    {
        if (_lastWhaleNoise > _nextWhaleNoise)
        {
            _nextWhaleNoise = Random.Range(80, 450);
            _lastWhaleNoise = 0;
            // Full volume only when the player is in the water and not floating, otherwise 0.1.
            _audio.PlayOneShot(_triggerAudio, !Singleton<PlayerMovement>.Instance.isFloating && Singleton<PlayerMovement>.Instance.inWater ? 1 : 0.1f);
        }
    }

    void UpdateMovement()
    {
        if (_lastTriggerAudio < 1801)
        {
             _lastTriggerAudio += Time.deltaTime;
        }

        if (debug)
        {
            DebugCurrentState = (BehaviourState)CurrentState;

            Debug.DrawRay(transform.position, _movementPosition - transform.position, Color.green);
            Debug.DrawRay(transform.position, _biomeCenter, Color.red);
        }
        //Incrementally apply changes in speed;
        if (_breaking)
        {
            // A 0.2 × deltaTime Lerp closes about 0.33% of the gap per frame at 60 fps, so speed
            // changes take many seconds.
            _currentSpeed = Mathf.Lerp(_currentSpeed, _minSpeed, Time.deltaTime * 0.2f);
        }
        else
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 0.2f);
        }

        //Avoid Collisions
        DynamicCollision();

        //Rotate to new waypoint
        _rigidBody.MoveRotation(Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_movementPosition - transform.position), (_currentSpeed / 4) * Time.deltaTime));
        
        //Calculate Movement Speed
        Vector3 speed = transform.forward * _currentSpeed * Time.deltaTime;
        // Movement is always along transform.forward. The turn above, scaled by _currentSpeed / 4,
        // is what brings the whale onto _movementPosition, so a target beside or behind it is
        // reached in an arc.
        _rigidBody.MovePosition(transform.position + speed);
        // Every state's arrival test reads this distance, so it is only fresh after UpdateMovement
        // has run.
        _distanceToMovePos = (transform.position - _movementPosition).magnitude;
        
        PlayWhaleNoise();
        // Volume rises by 0.05 per second above y -4, reaching about 0.5 after 10 s, and fades out
        // at the same rate deeper down.
        if(transform.position.y > -4)
        {
            if(_audio.volume < 0.5f)
            {
                _audio.volume += 0.05f * Time.deltaTime;
            }
        }
        else
        {
            if(_audio.volume > 0)
            {
                _audio.volume -= 0.05f * Time.deltaTime;
            }
        }
        if(_tailWaterSpray.transform.position.y > 0)
        {
            if (_tailWaterSpray.isStopped)
                _tailWaterSpray.Play(true);
        }
        else
        {
            if (_tailWaterSpray.isPlaying)
                _tailWaterSpray.Stop(true);
        }
        // The spray timer stops growing 10 s past its target, so it stays due without counting up
        // without limit.
        if(_lastSpitTime < _nextSpitTime + 10)
        {
            _lastSpitTime += (1 * Time.deltaTime);
        }
        _lastWhaleNoise += Time.deltaTime;
        //Apply Animation
        if(_anim != null)
        {
            // Swim speed is _currentSpeed / 4 clamped to 0.2–1: 2.5 gives 0.625 and 1.2 gives 0.3.
            _anim["Swim"].speed = Mathf.Clamp(_currentSpeed / 4, 0.2f, 1);
            _anim.CrossFade("Swim", 2);
        }
    }

    /////////////////////
    //Mathematical Functions
    /////////////////////
    
    void DynamicCollision()
    {
        if ((transform.position - _biomeCenter).magnitude > _biomeSize)
        {
            if (!CurrentState.Equals(BehaviourState.FleeBiome))
            {
                CurrentState = BehaviourState.FleeBiome;
            }
        }

        SteerAvoidance();

        // The overlap test uses only the TERRAIN layer, while the forward cast uses the inspector
        // layer mask.
        if (Physics.CheckSphere(transform.position, _whaleBoundSize * 0.75f, 1 << Layers.TERRAIN))
        {
            this._underTerrainTime += Time.deltaTime;
        }
        if (this._underTerrainTime > 5)
        {
            this._underTerrainTime = 0;
            StartCoroutine(SetupWhalePosition());
        }
    }

    void SteerAvoidance()
    {
        _breaking = false;
        //Modify speed
        float _checkDistance = 15f;
        RaycastHit hit;
        // A hit within 15 units ahead lifts the target by 1 unit per second and sets braking for
        // this frame only, since _breaking is cleared at the start of each call.
        if (Physics.SphereCast(transform.position, _whaleBoundSize, transform.forward, out hit, _checkDistance, (int)_collisionLayermask))
        {
            _movementPosition += Vector3.up * 1 * Time.deltaTime;
            _movementPosition = ClampToBounds(_movementPosition);
            _breaking = true;
        }
    }

    Vector3 Avoid(Vector3 targetPos, float _distance = 6f)
    {
        Vector3 targetDir = transform.position - targetPos;
        // Integer Random.Range(-1, 1) yields -1 or 0, so the sideways nudge is one unit to the
        // left or none.
        Vector3 _avoidPos = transform.position + targetDir.normalized * _distance + transform.right * Random.Range(-1, 1);
        return _avoidPos;
    }

    void NewExploreWaypoint()
    {
        float range = Random.value < 0.5f ? 1 : -1;
        // The heading is 40% of the way from forward to a random vector inside the unit sphere, so
        // its length is at most 1 and waypoints lie within 30 units. With forward (0,0,1) and a
        // zero random vector, the waypoint is 18 units ahead.
        Vector3 _newVec = Vector3.Lerp(transform.forward, Random.insideUnitSphere * range, 0.4f);
        _movementPosition = transform.position + _newVec * _waypointDistance;
        _movementPosition = ClampToBounds(_movementPosition);
    }

    Vector3 ClampToBounds(Vector3 point)
    {
        Vector3 retVec = point;
        // Only height is clamped. With a capsule radius of 2, _whaleBoundSize is 3 and the range
        // runs from _curWaypointHeight to 1.5 - 2.25 = -0.75.
        retVec.y = Mathf.Clamp(retVec.y, _curWaypointHeight, 1.5f - _whaleBoundSize * 0.75f);
        return retVec;
    }

    Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
    {
        Vector2 _centerPos = position - center;
        float dis = _centerPos.magnitude;

        // A point outside the radius is moved onto the circle along its direction from the centre:
        // centre (0,0), radius 20 and position (30,40) give distance 50 and result (12,16). Points
        // inside are returned unchanged.
        if (radius < dis)
        {
            Vector2 _normalPos = _centerPos / dis;

            position = center + _normalPos * radius;
        }
        return position;
    }
}
