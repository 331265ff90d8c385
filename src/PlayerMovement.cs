/*
 * Drives a CharacterController-based player every frame. Update reads the CInput axes, samples the
 * ocean height, and picks one mode: god mode, vehicle, ledge climb, ladder or tree climb,
 * floating, diving, grounded walking or airborne. That mode builds _targetVelocity; gravity and
 * moving-platform displacement are then added, one Move call is made, and grounded is read back
 * from its collision flags. The public state flags (grounded, inWater, isFloating, crouched,
 * falling and others) written in one frame steer the next, so the order of steps in Update
 * matters. Ledge climbs disable the controller and raise IsBusy until FinishLedgeClimb undoes
 * both. Save and Load persist the transform, the crouch state and the flipper and goggle flags as
 * JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using Ceto;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Prinelix.Events;
using Prinelix.Crafting;

/// <summary>
///     This script controls player movement via the inputs from CInput_Controller.cs, it effects the Unity character controller.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : Singleton<PlayerMovement>, ISaveable {
    #region Propeties
    #region Position, Velocity
    //PRIVATE
    Vector3 _playerPosition;
    /// <summary>
    /// Copied from the controller each non-vehicle frame in Update; capsuleRadius sizes the sphere
    /// cast that looks for terrain or a moving platform under the player.
    /// </summary>
    float capsuleRadius, capsuleHeight;
    #region Movement Propeties
    /// <summary>
    /// Gets player movement constraints.
    /// </summary>
    [SerializeField, BitMask(typeof(UsingConstraint))]
    UsingConstraint _usingContraints = 0;

    /// <summary>
    /// Reading this property changes the backing field: the Underwater and Floating bits are set or
    /// cleared to match inWater and isFloating, and any other serialized bits are kept. For
    /// example, with inWater true and isFloating false, the result has Underwater set and Floating
    /// cleared.
    /// </summary>
    public UsingConstraint UsingContraints {
        get {
            if (inWater)
                _usingContraints |= UsingConstraint.Underwater;
            else
                _usingContraints &= ~UsingConstraint.Underwater;

            if (isFloating)
                _usingContraints |= UsingConstraint.Floating;
            else
                _usingContraints &= ~UsingConstraint.Floating;

            return _usingContraints;
        }
    }
    #endregion
    #region Transforms
    Transform _transform;

    /// <summary>
    /// Hides Component.transform with a cached lookup. Start fills the same cache, but most of the
    /// class reads _transform directly, so those reads only hold a value once Start has run or this
    /// getter has been used.
    /// </summary>
    new public Transform transform {
        get {
            if (!_transform) {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
        set {
            _transform = value;
        }
    }

    CharacterController _characterController;

    /// <summary>
    /// Cached lookup of the controller; RequireComponent makes sure one exists. Update and the
    /// helpers use _characterController directly, and Start assigns it.
    /// </summary>
    public CharacterController CharacterController {
        get {
            if (!_characterController) {
                _characterController = GetComponent<CharacterController>();
            }

            return _characterController;
        }
        set {
            _characterController = value;
        }
    }
    #endregion

    /// <summary>
    /// Cleared at the top of every Update. Set true only when the grounded sphere cast hits a
    /// collider tagged Terrain while not in water.
    /// </summary>
    public bool terrainGrounded = false;
    /// <summary>
    /// World Y recorded when the player first counts as falling (after 0.3 s in the air). Landing
    /// and water entry subtract the current Y from it to choose damage, a landing animation or
    /// nothing.
    /// </summary>
    float _fallStartLevel;
    /// <summary>
    /// Half the controller height plus skin width, recomputed each frame; CheckCollisionUp and
    /// CheckCollisionDown subtract the radius to get their cast length. For example, a height of
    /// 1.8, skin 0.03 and radius 0.25 give 0.93 here and a cast length of 0.68.
    /// </summary>
    float _CCRayDist = 0;

    //ALL OTHERS
    public bool canJump = true;
    /// <summary>
    /// Seconds since the last jump. Only Jump advances it, capped near 1.5 × _jumpInterval, and a
    /// jump needs it to reach _jumpInterval.
    /// </summary>
    float _jumpTimer;
    /// <summary>
    /// Grows by deltaTime while not grounded and resets on the ground; it drives the fall-wind
    /// volume and the 0.3 s threshold for falling.
    /// </summary>
    float _inAirTime;
    /// <summary>
    /// Built by the active mode branch and passed to Move after scaling by deltaTime. It persists
    /// between frames, so while airborne its y keeps the accumulated gravity and any jump impulse.
    /// </summary>
    Vector3 _targetVelocity = Vector3.zero;
    #endregion
    #region Speed Variables
    /// <summary>
    /// The walk speed.
    /// </summary>
    float walkSpeed = 2.5f,
    /// <summary>
    /// The walk backward speed. '
    /// </summary>
    walkBackwardSpeed = 2f,
    /// <summary>
    /// The crouching speed
    /// </summary>
    crouchSpeed = 1.5f,
    /// <summary>
    /// The run speed.
    /// </summary>
    runSpeed = 5.5f,
    /// <summary>
    /// The swimming speed.
    /// </summary>
    swimSpeed = 2.5f,
    /// <summary>
    /// The swimming speed when moving backwards.
    /// </summary>
    swimBackwardSpeed = 1.5f,
    /// <summary>
    /// The diving speed
    /// </summary>
    diveSpeed = 2.5f,
    /// <summary>
    /// The sliding speed.
    /// </summary>
    slideSpeed = 5,
    /// <summary>
    /// The ladder climb speed.
    /// </summary>
    ladderClimbSpeed = 0.025f * 32f,
    /// <summary>
    /// The tree snap offset.
    /// </summary>
    treeSnapOffset = 0.45f,
    /// <summary>
    /// The ladder snap offset.
    /// </summary>
    ladderSnapOffset = 0.3f,
    /// <summary>
    /// The player controller height.
    /// </summary>
    _playerControllerHeight = 1.8f,
    /// <summary>
    /// The crouch controller height.
    /// </summary>
    _crouchControllerHeight = 1.2f,
    /// <summary>
    /// The swim height.
    /// </summary>
    _swimHeight = 1.2f;
    /// <summary>
    /// The height of the _player jump.
    /// </summary>
    public float _jumpHeight = 5.5f;
    /// <summary>
    /// The jump interval.
    /// </summary>
    float _jumpInterval = 0.5f;
    /// <summary>
    /// The gravity.
    /// </summary>
    public float _gravity = -20f;
    /// <summary>
    /// The fall damage height.
    /// </summary>
    float _fallDamageHeight = 4f,
    /// <summary>
    /// The anti bump factor.
    /// </summary>
    _antiBumpFactor = 0.75f,
    /// <summary>
    /// The player float offset.
    /// </summary>
    _playerFloatOffset = 0;
    /// <summary>
    /// Gets or sets the Current State of the controller
    /// </summary>
    /// <value>The state of the current.</value>
    public string CurrentState;
    /// <summary>
    /// Scalar applied to normalized input, written by Sprint, Crouch, the swim and ladder branches
    /// and a ladder jump. It persists until another branch overwrites it, so a value set late in
    /// one frame scales the next frame's velocity.
    /// </summary>
    private float _playerSpeed;
    /// <summary>
    /// Can the player sprint ?
    /// </summary>
    public bool CanSprint {
        // Defaults to false, in which case Sprint never switches to runSpeed.
        get;
        set;
    }
    #endregion
    #region References
    [SerializeField]
    private bool _debug;

    /// <summary>
    /// Singleton references cached once in Start; Update assumes all of them are present.
    /// </summary>
    CameraMovement _cameraMovement;
    PlayerStatistics _playerStats;
    MouseLook _mouseLook;
    Ocean _ocean;
    StatsManager _statsManager;
    PlayerAudioManager _playerAudioManager;

    /// <summary>
    /// Layers tested by every sphere cast and by the slide raycast in this class.
    /// </summary>
    [SerializeField]
    private LayerMask clipMask;
    #endregion
    #region Collision/State Propeties
    /// <summary>
    /// Position at the end of the last full movement update; the next frame derives
    /// _calculatedVelocity from the difference.
    /// </summary>
    Vector3 _previousPosition;

    /// <summary>
    /// Mode flags shared across frames. For example, grounded comes from the previous frame's Move
    /// when CheckInWater reads it, before this frame's Move runs.
    /// </summary>
    public bool inWater,
    isFloating,
    grounded,
    crouched,
    sprinting,
    sliding,
    falling,
    touchingWater,
    isClimbingLadder = false;
    /// <summary>
    /// Recomputed every non-vehicle frame from the ladder facing test.
    /// </summary>
    bool _canClimbLadder = false;

    /// <summary>
    /// Used to determin time above ocean
    /// </summary>
    float _aboveWaterTime, _diveFallTime;

    /// <summary>
    /// Wave height under the player plus _playerFloatOffset and a small bob. CheckOceanHeight
    /// refreshes it before CheckInWater in each non-vehicle frame.
    /// </summary>
    float _oceanHeight;

    // the world-space ground normal
    public Vector3 groundNormal = Vector3.zero;

    /// <summary>
    /// Reference to a moving platform that the _player is riding on
    /// </summary>
    public Transform activePlatform;
    /// <summary>
    /// True only after a grounded sphere cast finds a MovingPlatform that is not being dragged. It
    /// gates the platform carry at the start of the next frame.
    /// </summary>
    bool _activePlatformSucess;
    /// <summary>
    /// Holds the platform from the end of the last frame just long enough to call OnExit when the
    /// player steps off; it is nulled again at the end of every movement update.
    /// </summary>
    MovingPlatform _previousPlatform;
    /// <summary>
    /// Platform velocity from the last carry step, or zero when no platform was applied.
    /// </summary>
    Vector3 _lastPlatformVelocity;
    /// <summary>
    /// This pair anchors the player to the platform: the world and platform-local positions saved
    /// after the move, so the next frame can see how far the platform carried that local point.
    /// </summary>
    Vector3 _activeGlobalPlatformPoint;
    Vector3 _activeLocalPlatformPoint;

    /// <summary>
    /// Holds a reference to the current ladder 
    /// </summary>
    public Ladders activeLadder;

    //Ledge Climing Propeties
    public bool climbingLedge = false;
    /// <summary>
    /// Recomputed every frame from the ledge height, facing and level checks; it also blocks Jump
    /// so the jump key goes to the ledge instead.
    /// </summary>
    bool _canLedgeClimb = false;
    public Player_Ledge activeLedge;
    public Player_Ledge currentLedge;
    /// <summary>
    /// Time jump has been held continuously while a ledge climb is offered; a climb starts once it
    /// passes 0.1 s.
    /// </summary>
    float _spacebarHeldTimerLedge = 0;

    public AudioSource fallWindAudioSource;
    /// <summary>
    /// Clamped 0–1 from air time and written straight to the wind source volume.
    /// </summary>
    float _fallAudioIntensity;

    public GameObject UI_CLIMB; 

    /// <summary>
    /// Gets/sets whether god mode is enabled
    /// </summary>
    public bool GodMode = false;

    /// <summary>
    /// While set, Update pins the player to the vehicle's OperatingPosition and skips normal
    /// movement; pressing jump calls Operate and clears it.
    /// </summary>
    public IVehicle Vehicle;
    /// <summary>
    /// Determines if the player is controlling a boat
    /// </summary>
    public bool boatControl = false;

    /// <summary>
    /// Determins if the player can swim faster
    /// </summary>
    public bool HasFlippers;
    public bool HasGoggles;

    /// <summary>
    /// Raised and lowered in pairs by freeze events and ledge climbs, and tested as a boolean to
    /// zero input and to skip crouch, sprint and jump handling.
    /// </summary>
    public Condition IsBusy;
    /// <summary>
    /// Latched by ToggleCrouch from input and read by Crouch. In press mode it is a one-shot that
    /// Crouch clears; in hold mode it mirrors whether the button is held.
    /// </summary>
    bool _crouchButtonDown;
    /// <summary>
    /// When true, Crouch keeps the player crouched only while the button is held; when false, each
    /// press flips the crouch state.
    /// </summary>
    [SerializeField]
    private bool _crouchToggle = false;

    /// <summary>
    /// Gets or sets if the player will stay crouched when the crouch button is released
    /// </summary>
    public bool CrouchToggle {
        get { return _crouchToggle; }
        set { _crouchToggle = value; }
    }
    #endregion
    #endregion

    #region Monobehaviour Methods
    /// <summary>
    /// Caches components and singletons, then overrides the controller's radius, slope limit, step
    /// offset and skin width. The 75° slope limit also sets the TooSteep threshold.
    /// </summary>
    void Start() {
        //Grab the transform and controller
        _transform = GetComponent<Transform>();
        _characterController = GetComponent<CharacterController>();

        //Grab some singletons
        _playerAudioManager = PlayerAudioManager.Instance;
        _ocean = Ocean.Instance;
        _playerStats = PlayerStatistics.Instance;
        _cameraMovement = CameraMovement.Instance;
        _mouseLook = MouseLook.Instance;
        _statsManager = StatsManager.Instance;

        //Default character controller settings
        _characterController.radius = 0.25f;
        _characterController.slopeLimit = 75f;
        _characterController.stepOffset = 0.2f;
        _characterController.skinWidth = 0.03f;

        _playerSpeed = walkSpeed;

        _jumpTimer = _jumpInterval; //Makes it so that the _player can jump the instant they enter the scene

        // Reads the crouch mode from options before the first Update uses it.
        LoadOptions();

        // IsBusy changes here only when freeze events arrive.
        EventManager.AddListener<FreezeMovementEvent>(EventManager_FreezeMovementEvent);
    }

    public void LoadOptions() {
        // Public, so it can be called again when input settings change.
        _crouchToggle = Options.InputSettings.CrouchToggle == Quality_OFF_ON.ON;
        Debug.Log("PlayerMovement:: Loaded settings");
    }

    /// <summary>
    /// Each Freeze=true event raises IsBusy and each Freeze=false lowers it, so senders must pair
    /// them.
    /// </summary>
    void EventManager_FreezeMovementEvent(FreezeMovementEvent e) {
        if (e.Freeze) {
            IsBusy++;
        }
        else {
            IsBusy--;
        }
    }

    /// <summary>
    /// Called when the climbing animation ends
    /// </summary>
    public void FinishLedgeClimb() {
        // Ladder case: ClimbLedge was started from the top of a wall ladder with no ledge. The
        // player is placed half the controller height above LandPos so the capsule bottom rests on
        // it; a height of 1.8 puts the centre 0.9 above.
        if (activeLadder && isClimbingLadder) {
            transform.position = activeLadder.LandPos.position + Vector3.up * (_characterController.height / 2f);
            activeLadder = null;
            isClimbingLadder = false;
            currentLedge = null;
        }

        else if (currentLedge) {
            transform.position = currentLedge.LandPos.position + Vector3.up * (_characterController.height / 2f);
            currentLedge = null;
        }

        climbingLedge = false;
        activeLedge = null;
        // Balances ClimbLedge by re-enabling the controller and lowering IsBusy once, so it must
        // run exactly once per climb.
        _characterController.enabled = true;
        _mouseLook.Clamp_Ledge = false;
        _targetVelocity = Vector3.zero;

        IsBusy--;
    }

    /// <summary>
    /// MUST ONLY BE CALLED BY THE MAIN UPDATE. Called when the _player automatically climbs a ledge/ladder.
    /// </summary>
    /// <param name="climbPosition"></param>
    void ClimbLedge(Vector3 climbPosition, Player_Ledge aLedge = null) {
        // Guards against a second start while the climb animation is still running.
        if (!climbingLedge) {
            CurrentState = "Ledge Climb";

            Vector3 f = Vector3.zero;

            // Raft case. The climb direction runs from the player's horizontal spot to the raft
            // centre. The raft's LandPos is moved 0.45 towards that centre and lifted 0.1 above
            // the top of its BoxCollider, then climbPosition is rebuilt from it. For example, a
            // collider size.y of 0.4 puts LandPos 0.3 above the level point.
            if (aLedge != null && aLedge.IsRaft) {
                _cameraMovement.transform.LookAt(aLedge.transform.position);
                _mouseLook.transform.LookAt(aLedge.transform.position);
                Vector3 pointOnLedge = new Vector3(_transform.position.x, aLedge.transform.position.y, _transform.position.z);
                f = aLedge.transform.position - pointOnLedge;

                aLedge.LandPos.position = Vector3.MoveTowards(pointOnLedge, aLedge.transform.position, 0.45f) + Vector3.up * (0.1f + aLedge.GetComponent<BoxCollider>().size.y / 2f);

                climbPosition = aLedge.LandPos.position + new Vector3(0, 0.7f, 0) + aLedge.transform.forward * 0.45f;
            }
            else {
                // With no ledge this reads activeLadder, so a ladder climb must have a non-null
                // activeLadder. The view faces the ladder's forward, or the opposite of the
                // ledge's forward.
                _cameraMovement.transform.forward = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;
                _mouseLook.transform.forward = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;

                f = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;

            }

            // Normalized before it is handed to ClampViewToPos.
            f.Normalize();

            _mouseLook.Clamp_Ledge = true;
            _mouseLook.ClampViewToPos(f);

            climbingLedge = true;

            crouched = false;
            inWater = false;
            isFloating = false;
            // The controller is disabled so the teleport to climbPosition below is not swept
            // through colliders, and the swim and crouch flags are cleared so ToggleCrouch
            // restores standing height.
            _characterController.enabled = false;
            _targetVelocity = Vector3.zero;
            IsBusy++;

            // The animation runs as a coroutine on Player_Character and ends the climb through
            // FinishLedgeClimb.
            Player_Character.Instance.StartCoroutine(Player_Character.Instance.ClimbAnimation());

            _transform.position = climbPosition;
        }
    }

    /// <summary>
    /// Per-frame pipeline: reset per-frame flags, read input, pick a mode and build
    /// _targetVelocity, carry on any platform, add gravity, call Move, detect the platform
    /// underfoot, then set rotation and measured velocity. Early returns for ledge climbs skip
    /// everything after them in that frame.
    /// </summary>
    void Update() {

        if (this.UI_CLIMB != null) UI_CLIMB.SetActive(_canLedgeClimb);

        #region Fall Audio
        // Volume grows 0.6 per second of air time, reaching full after about 1.67 s.
        _fallAudioIntensity = Mathf.Clamp01(_inAirTime * 0.6f);
        fallWindAudioSource.volume = _fallAudioIntensity;
        #endregion

        // These are set again only by the branches below, so they are false for any frame that
        // returns early.
        terrainGrounded = false;
        sliding = false;
        sprinting = false;
        // Yaw-only rotation from the main camera; the ladder branch may replace it before it is
        // applied at the end.
        Quaternion playerCamRotation = Quaternion.Euler(new Vector3(0, Cameras.Main.transform.eulerAngles.y, 0));

        // Releases the ladder view clamp once the player is off every ladder.
        if (activeLadder == null && !isClimbingLadder && canJump) {
            _mouseLook.Clamp_Ladder = false;
        }

        if (LevelLoader.IsLoading) {
            return;//don't update/move the _player while the level is loading (prevents collapse on save load)
        }

        //Get input
        float inputX = CInput.GetAxis("Horizontal"), inputY = CInput.GetAxis("Vertical");
        //If both horizontal and vertical are used simultaneously, limit speed (if allowed), so the total doesn't exceed normal move speed
        float inputModifyFactor = (!(Mathf.Approximately(inputX, 0f) || Mathf.Approximately(inputY, 0f)) ? 0.7071f : 1.0f);


        #region Speed Calculations
        // God mode does no movement here; it only measures velocity from outside position changes
        // and faces the camera yaw.
        if (GodMode) {
            CurrentState = "GodMode";
            if (Mathf.Approximately(Time.deltaTime, 0f)) {
                _calculatedVelocity = Vector3.zero;
            } else {
                _calculatedVelocity = (_transform.position - _previousPosition) / Time.deltaTime;
                _previousPosition = _transform.position;
            }
            _transform.rotation = playerCamRotation;
        } else if (Vehicle != null) {
            // Forces grounded, dry and detached states so no fall or swim logic runs while riding.
            // Of the two rotation writes, the camera yaw is the one that remains. Leaving the
            // vehicle resets _jumpTimer so the same key press cannot also jump.
            CurrentState = "Vehicle";
            falling = false;
            grounded = true;
            inWater = false;
            activePlatform = null;
            activeLadder = null;
            isClimbingLadder = false;
            climbingLedge = false;
            _transform.position = Vehicle.Vehicle.OperatingPosition.position;
            _transform.rotation = Vehicle.Vehicle.OperatingPosition.rotation;
            _transform.rotation = playerCamRotation;
            Player_Character.Instance.Moving(inputX, inputY);
            if (CInput.GetButton("Jump")) {
                Vehicle.Vehicle.Operate();
                Vehicle = null;
                _jumpTimer = 0;
            }
            // Still runs so the controller takes crouch height while a Vehicle is set.
            ToggleCrouch();
        } else {
            // Busy only zeroes input; gravity, platforms and Move still run.
            if (IsBusy) {
                inputX = inputY = inputModifyFactor = 0;

            }
            ToggleCrouch();

            // Per-frame cache for the casts: _playerPosition is the capsule centre in world space,
            // the origin for CheckCollisionUp and CheckCollisionDown.
            capsuleRadius = _characterController.radius;
            capsuleHeight = _characterController.height;
            _CCRayDist = (_characterController.height * 0.5f) + _characterController.skinWidth;
            _playerPosition = _transform.position + _characterController.center;

            // Order matters: the ocean height must be fresh before CheckInWater, and the water
            // state must be set before the mode branches.
            CheckOceanHeight();
            CheckInWater();

            // A ledge is offered when out of water (or floating), below LandPos plus its up
            // vector, facing it and on a near-level ledge. ledgeDir points from the ledge to the
            // player, so a dot below -0.2 means the forward vector is within about 78° of the
            // direction to the ledge. A dot of ledge up with world up above 0.9 limits the tilt to
            // about 26°.
            _canLedgeClimb = false;
            if (activeLedge && !climbingLedge) {

                if (!inWater || (inWater && isFloating)) {
                    if ((activeLedge.LandPos.position + activeLedge.LandPos.up).y > _transform.position.y) {
                        Vector3 charforward = _transform.forward;
                        charforward.y = 0;
                        charforward.Normalize();

                        Vector3 ledgeDir = _transform.position - activeLedge.LandPos.position;
                        ledgeDir.y = 0;
                        ledgeDir.Normalize();

                        if (Vector3.Dot(charforward, ledgeDir) < -0.2f) {
                            float l = Vector3.Dot(activeLedge.transform.up, Vector3.up);
                            if (l > 0.9f) {
                                _canLedgeClimb = true;
                            }
                        }
                    }
                }
                // Jump must be held for more than 0.1 s; a tap resets the timer.
                if (CInput.GetKey("Jump") && _canLedgeClimb) {
                    _spacebarHeldTimerLedge += Time.deltaTime;
                } else {
                    _spacebarHeldTimerLedge = 0;
                }
                if (_spacebarHeldTimerLedge > 0.1f) {
                    _spacebarHeldTimerLedge = 0;
                    CurrentState = "Ledge Climb";
                    // The target is 0.9 above LandPos and 0.45 along the ledge's forward; the
                    // return skips Move for this frame.
                    ClimbLedge(activeLedge.LandPos.position + new Vector3(0, 0.9f, 0) + activeLedge.transform.forward * 0.45f, activeLedge);
                    return;
                }
            } else {
                _spacebarHeldTimerLedge = 0;
            }
            if (climbingLedge) {
                _targetVelocity = Vector3.zero;
            }


            // Mounting needs the forward vector within about 41° of the ladder (the dot of forward
            // with the ladder-to-player direction below -0.75). Once climbing, the player stays
            // mounted while activeLadder is set and not crouched.
            _canClimbLadder = false;
            //Add in Ladders
            if (activeLadder && !crouched) {
                if (!isClimbingLadder) {
                    Vector3 charforward = _transform.forward;
                    charforward.y = 0;
                    charforward.Normalize();

                    Vector3 ladderDir = _transform.position - activeLadder.Trans.position;
                    ladderDir.y = 0;
                    ladderDir.Normalize();

                    if (Vector3.Dot(charforward, ladderDir) < -0.75f) {
                        _canClimbLadder = true;
                    }
                } else {
                    _canClimbLadder = true;

                }

            }
            // Recomputed each frame, so clearing activeLadder drops out of climbing on the next
            // frame.
            isClimbingLadder = false;
            if (_canClimbLadder) {

                isClimbingLadder = true;

                if (crouched) {
                    crouched = false;
                }
                _playerSpeed = ladderClimbSpeed;

                // Only vertical input counts, along the player's up. ladderClimbSpeed is 0.8, so
                // full forward input climbs at 0.8 m/s.
                _targetVelocity = new Vector3(0, inputY * inputModifyFactor, 0);
                _targetVelocity = _transform.TransformDirection(_targetVelocity);
                _targetVelocity *= _playerSpeed;

                BoxCollider ladder = activeLadder.LadderCollider;

                //Rotate the player so that they face the ladder always (and pop them off if they are at the top or bottom)
                Vector3 l = activeLadder.Trans.position + ladder.center;
                // Horizontal direction from the player to the ladder collider centre.
                Vector3 ladderFacing = new Vector3(l.x, _transform.position.y, l.z) - _transform.position;
                ladderFacing.Normalize();

                // Trees have no top exit: above the collider's top edge, upward input is
                // cancelled.
                if (activeLadder.isTree) {
                    if (transform.position.y > activeLadder.Trans.position.y + ladder.center.y + ladder.size.y / 2f) {
                        if (inputY > 0) {
                            _targetVelocity = Vector3.zero;
                        }

                    }
                }
                else {

                    // Wall ladders always face along the ladder's forward rather than towards the
                    // collider centre.
                    ladderFacing = activeLadder.Trans.forward;
                    //Ledge climb code for mother fuckin walls
                    if (activeLadder.LandPos != null) {

                        // Pushing up within 0.8 of the LandPos height hands off to ClimbLedge with
                        // no ledge, targeting 0.9 above LandPos and 0.45 behind the ladder's
                        // forward.
                        if (inputY > 0 && Mathf.Abs(transform.position.y - activeLadder.LandPos.position.y) < 0.8f && !climbingLedge) {
                            ClimbLedge(activeLadder.LandPos.position + new Vector3(0, 0.9f, 0) + -activeLadder.Trans.forward * 0.45f);
                            return;
                        }
                    }
                }
                // Turns the current forward onto ladderFacing while keeping the rest of the
                // rotation.
                playerCamRotation = Quaternion.FromToRotation(transform.forward, ladderFacing) * _transform.rotation;

                // The snap runs once per mount because Clamp_Ladder stays set until the top of
                // Update clears it off the ladder.
                if (!_mouseLook.Clamp_Ladder) {
                    _mouseLook.Clamp_Ladder = true;
                    _mouseLook.ClampViewToPos(ladderFacing);

                    transform.rotation = playerCamRotation;

                    if (activeLadder.isTree) {
                        CurrentState = "Tree Climb";
                        // Moves along the new forward until the horizontal distance to the trunk
                        // equals treeSnapOffset (0.45). At a distance of 0.7 the player moves 0.25
                        // forward; at 0.3 the player moves 0.15 back.
                        float distFromTreeToPlayer = Vector3.Distance(new Vector3(activeLadder.Trans.position.x, _transform.position.y, activeLadder.Trans.position.z), _transform.position);
                        if (distFromTreeToPlayer > treeSnapOffset) {
                            _transform.position += transform.forward * (distFromTreeToPlayer - treeSnapOffset);

                        }
                        else {
                            _transform.position += -transform.forward * (treeSnapOffset - distFromTreeToPlayer);
                        }
                    } else {

                        // Places the player 0.3 in front of the ladder pivot along the opposite of
                        // ladderFacing, keeping the current height.
                        transform.position = new Vector3(activeLadder.Trans.position.x, transform.position.y, activeLadder.Trans.position.z) + -ladderFacing * ladderSnapOffset;
                        CurrentState = "Ladder Climb";
                    }

                }


                // A successful jump pushes the player 0.45 back from the ladder, sets speed 4 and
                // detaches, so the next frame takes the airborne path.
                if (!inWater && !IsBusy && canJump) {
                    if (Jump()) {
                        _transform.position += -transform.forward * treeSnapOffset;
                        _playerSpeed = 4;
                        activeLadder = null;
                        isClimbingLadder = false;
                    }
                }

                // Clearing falling stops a fall that began before mounting from dealing damage
                // later.
                if (falling)
                    falling = false;
            } else {
                #region Swimming
                if (inWater) {
                    //Prevent getting stuck in the ground on first entry
                    if (crouched) {
                        // Stands up only when there is headroom, so the swim height can apply.
                        if (!CheckCollisionUp()) {
                            crouched = false;
                        }
                    }

                    // Moving backwards always uses swimBackwardSpeed (1.5); otherwise floating
                    // uses swimSpeed and diving uses diveSpeed, both 2.5.
                    _playerSpeed = (inputY < 0 ? swimBackwardSpeed : (isFloating ? swimSpeed : diveSpeed));

                    // Reset whenever in water; CheckOceanHeight counts it back up to 4 s
                    // otherwise.
                    _aboveWaterTime = 0;

                    if (isFloating) {
                        //Player is floating on the water, allow them manual control to go up/downwards
                        CurrentState = "Swim Float";

                        // Floating movement is horizontal along the player's yaw.
                        _targetVelocity = new Vector3(inputX * inputModifyFactor, 0, inputY * inputModifyFactor);
                        _targetVelocity = _transform.TransformDirection(_targetVelocity);
                        _targetVelocity *= _playerSpeed;

                        // When _mouseLook.RotationY exceeds 25 and the player moves forward,
                        // velocity follows the camera's full orientation so the player can leave
                        // the surface. Otherwise the player's Y is snapped to the ocean height,
                        // either when above it with nothing below or when at or below it with
                        // headroom.
                        if (_mouseLook.RotationY > 25 && inputY > 0) {
                            _targetVelocity = new Vector3(inputX * inputModifyFactor, 0, inputY * inputModifyFactor);
                            _targetVelocity = Cameras.Main.transform.TransformDirection(_targetVelocity);
                            _targetVelocity *= _playerSpeed;
                        } else if ((_oceanHeight < _transform.position.y && !grounded && !CheckCollisionDown()) || (_oceanHeight >= _transform.position.y && !CheckCollisionUp())) {
                            _transform.position = new Vector3(_transform.position.x, _oceanHeight, _transform.position.z);
                        }

                    } else {
                        // Submerged movement follows the camera's full orientation, including
                        // pitch.
                        CurrentState = "Swim Dive";
                        //Player is fully submerged align the movement speed with camera orientation
                        _aboveWaterTime = 0;

                        _targetVelocity = new Vector3(inputX * inputModifyFactor, 0, inputY * inputModifyFactor);
                        _targetVelocity = Cameras.Main.transform.TransformDirection(_targetVelocity);
                        _targetVelocity *= _playerSpeed;
                    }

                    // Water entry after a fall compares the drop to _fallStartLevel. Over 0.5
                    // gives bubbles and a brief forced sink; over 5 also plays the Death_Drown
                    // animation; 10 or more deals 20% of the drop as damage. A 12 m drop plays the
                    // animation and deals 2.4; a 3 m drop only makes bubbles.
                    if (falling) {
                        falling = false;
                        float fallDist = _fallStartLevel - _transform.position.y;
                        if (fallDist > 0.5f) {

                            _diveFallTime = Time.time;

                            ParticleManager.CreateParticle(ParticleManager.Instance.playerBubbles, _transform.position + new Vector3(1.0f, -1.0f, 0.0f));

                            if (fallDist > 5) {
                                Player_Character.Instance.StartCoroutine(Player_Character.Instance.PlayEventAnimation("Death_Drown"));

                            }
                            if (fallDist >= 10) {
                                _playerStats.ApplyFallDamage(fallDist * 0.20f);
                            }
                        }
                    }

                    // For 0.2 s after a splash, an extra Move of 6 m/s downward runs each frame
                    // unless there is ground below; this is separate from the main Move.
                    if (_diveFallTime + 0.2f > Time.time) {
                        if (!CheckCollisionDown()) {
                            _characterController.Move(new Vector3(0, -6, 0) * Time.deltaTime);
                        }
                    }
                }
                #endregion
                #region Non Swimming
                else {
                    // Ground branch: it resolves any landing first, then builds walking or sliding
                    // velocity and runs crouch, sprint and jump input.
                    if (grounded) {
                        _inAirTime = 0;
                        if (falling) {
                            falling = false;
                            // A drop of more than _fallDamageHeight (4) off a platform deals
                            // damage equal to the full drop: landing at 14 from a start of 20
                            // deals 6. Drops of 1 to 4 only play the normal landing; smaller ones
                            // do nothing.
                            if (_transform.position.y < _fallStartLevel - _fallDamageHeight && activePlatform == null) {
                                Player_Character.Instance.Fall_Land();
                                _playerStats.ApplyFallDamage(_fallStartLevel - _transform.position.y);
                                _cameraMovement.PlayAnimationClip("Land_High");
                            }
                            else if (_transform.position.y < (_fallStartLevel - 1f)) {
                                Player_Character.Instance.Land();
                                _playerAudioManager.PlaySoundRange(_playerAudioManager.land);
                                _cameraMovement.PlayAnimationClip("Land");
                            }
                        }

                        //slope handling
                        if (TooSteep() && groundNormal.y != 0) {
                            CurrentState = "Sliding";
                            // Flipping the normal's y and orthonormalizing against it gives a unit
                            // vector perpendicular to the normal. Sliding starts only if a 2 m
                            // raycast along it hits nothing on clipMask, although CurrentState
                            // already reads Sliding.
                            Vector3 v = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
                            Vector3.OrthoNormalize(ref groundNormal, ref v);
                            v *= slideSpeed;
                            if (!Physics.Raycast(_transform.position, v, 2f, clipMask.value)) {
                                sliding = true;
                            }
                        }


                        if (sliding) {
                            // slide away from the surface normal
                            _targetVelocity = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
                            Vector3.OrthoNormalize(ref groundNormal, ref _targetVelocity);
                            _targetVelocity *= slideSpeed;
                        } else {
                            _targetVelocity = Vector3.zero;
                            if (crouched) {
                                _playerSpeed = crouchSpeed;
                            }
                            // The -_antiBumpFactor y, scaled with the rest, presses the controller
                            // into the ground. For example, at walk speed 2.5 the y is about -1.9.
                            _targetVelocity = new Vector3(inputX * inputModifyFactor, -_antiBumpFactor, inputY * inputModifyFactor);

                            _targetVelocity = _transform.TransformDirection(_targetVelocity);
                            _targetVelocity *= _playerSpeed;

                            //Makes sure that the slope does not affect speed
                            if (groundNormal.y != 0f)
                                _targetVelocity *= groundNormal.y;
                        }

                        // These update _playerSpeed after this frame's velocity is built, so the
                        // new speed takes effect next frame. Jump overwrites _targetVelocity.y
                        // directly.
                        if (!IsBusy) {
                            Crouch();
                            if (crouched) {
                                CurrentState = "Crouched";
                            }

                            Sprint(inputY);

                            if (sprinting) {
                                CurrentState = "Sprinting";
                            }

                            Jump();

                            if (!crouched) {
                                if (touchingWater) {
                                    // Wading: when the point 0.8 below the origin is under the
                                    // ocean, speed is divided by 1.3. Because Sprint resets the
                                    // speed each frame, walking settles near 1.92 instead of 2.5.
                                    if (_transform.position.y - 0.8f < _oceanHeight) {

                                        _playerSpeed /= 1.3f;
                                    }
                                }
                            }

                        }

                    }
                    else {
                        // Airborne: air time accumulates and the player counts as falling only
                        // after 0.3 s in the air, so small hops skip the falling state.
                        _inAirTime += Time.deltaTime;

                        if (CheckCollisionUp()) {
                            // Hitting a ceiling cancels any upward speed so the player does not
                            // stick to it.
                            _targetVelocity.y = 0;
                        }
                        CurrentState = "Falling";
                        //Calculate lower falling speed and check if object is falling (do not want to use the fall animation if they are falling for a short amount of time)
                        if (!falling && _inAirTime > 0.3f) {
                            // .. hasn't been falling for a while
                            // .. it should now be set as falling
                            falling = true;

                            // The fall height is measured from where falling was detected, not
                            // from where the player left the ground.
                            _fallStartLevel = _transform.position.y;
                        }
                        //Add air control speed
                        if (!sliding && !IsBusy) {

                            // Air control is 65% of the current speed. The y is kept from earlier
                            // frames, and the yaw-only rotation assigned at the end of each frame
                            // leaves it unchanged through TransformDirection.
                            _targetVelocity.x = inputX * (_playerSpeed * 0.65f) * inputModifyFactor;
                            _targetVelocity.z = inputY * (_playerSpeed * 0.65f) * inputModifyFactor;
                            _targetVelocity = _transform.TransformDirection(_targetVelocity);
                        }
                    }
                }
                #endregion
            }
            #region Moving Platform Setup 
            //MOVING PLATFORM SETUP
            if (activePlatform != null && _activePlatformSucess) {
                // Transforms last frame's platform-local point by the platform's current pose and
                // moves by the difference, carrying the player with the platform's translation and
                // rotation. The velocity divides by deltaTime, so it assumes a nonzero frame time.
                Vector3 newGlobalPlatformPoint = activePlatform.TransformPoint(_activeLocalPlatformPoint);
                Vector3 moveDistance = (newGlobalPlatformPoint - _activeGlobalPlatformPoint);
                _characterController.Move(moveDistance);

                _lastPlatformVelocity = (newGlobalPlatformPoint - _activeGlobalPlatformPoint) / Time.deltaTime;
            } else {
                _lastPlatformVelocity = Vector3.zero;
            }

            //GRAVITY FOR ALL
            if (!inWater && !isClimbingLadder && !climbingLedge)
                _targetVelocity.y += _gravity * Time.deltaTime;
            #endregion

            #region APPLY MOVEMENT
            // groundNormal is cleared just before Move because OnControllerColliderHit fills it
            // during that call. Gravity was added above only off ladders, out of water and outside
            // ledge climbs, at -20 × deltaTime, about -0.33 per frame at 60 fps.
            groundNormal = Vector3.zero;
            grounded = ((_characterController.Move(_targetVelocity * Time.deltaTime) & CollisionFlags.Below) != 0);

            // On a ladder, reaching ground or water while pressing down dismounts. grounded is
            // forced true so the next frame does not start a fall from the ladder.
            if (isClimbingLadder) {
                if (grounded || inWater) {
                    if (inputY < 0) {
                        activeLadder = null;
                        isClimbingLadder = false;

                    }
                }



                grounded = true;
            }

            // Keeps the old platform before activePlatform is cleared and detected again from this
            // frame's cast.
            if (activePlatform) {
                _previousPlatform = activePlatform.GetComponent<MovingPlatform>();
            }
            _activePlatformSucess = false;
            activePlatform = null;

            if (!climbingLedge && !isClimbingLadder) {
                if (grounded) {
                    RaycastHit hit;
                    // A sphere of controller radius is cast 2 m down from the capsule centre.
                    // Terrain never becomes a platform; a MovingPlatform on the hit rigidbody
                    // becomes active unless its Platform is being dragged, and OnEnter runs while
                    // it is not Calibrated.
                    if (Physics.SphereCast(_playerPosition, capsuleRadius, -_transform.up, out hit, 2f, clipMask.value)) {
                        //if terrain do not consider it a platform (this will not jitter like colliders will)
                        if (hit.collider.gameObject.CompareTag("Terrain") && !inWater) {
                            terrainGrounded = true;
                        } else {
                            if (hit.rigidbody) {
                                MovingPlatform platform = hit.rigidbody.GetComponent<MovingPlatform>();
                                if (platform) {
                                    if (!platform.Platform.IsDragging) {
                                        activePlatform = platform.transform;
                                        _activePlatformSucess = true;
                                        if (!platform.Calibrated) {
                                            platform.OnEnter();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }



            // Saves the anchors for next frame's carry. When no platform is found but one was
            // under the player last frame, OnExit runs once.
            if (activePlatform) {
                _activeGlobalPlatformPoint = _transform.position;
                _activeLocalPlatformPoint = activePlatform.InverseTransformPoint(_transform.position);
            } else if (_previousPlatform && _previousPlatform != activePlatform) {
                _previousPlatform.OnExit();
            }
            _previousPlatform = null;
            #endregion

            // Applies the camera yaw, or the ladder-facing rotation when climbing.
            _transform.rotation = playerCamRotation;
            Player_Character.Instance.Moving(inputX, inputY);

            // Velocity comes from the position change; a zero deltaTime (for example when paused)
            // yields zero instead of a division by zero.
            if (Mathf.Approximately(Time.deltaTime, 0f)) {
                _calculatedVelocity = Vector3.zero;
            } else {
                _calculatedVelocity = (_transform.position - _previousPosition) / Time.deltaTime;
                _previousPosition = _transform.position;
            }
        }
        #endregion

    }

    /// <summary>
    /// Gets the velocity, in meters per update
    /// </summary>
    public Vector3 GetVelocity() {
        // Turns the stored per-second velocity into this frame's displacement: 5 m/s at a
        // deltaTime of 0.02 gives 0.1.
        return _calculatedVelocity * Time.deltaTime;
    }

    Vector3 _calculatedVelocity;

    /// <summary>
    /// Blocked while a ledge climb is offered. The timer only advances while Jump is called
    /// (grounded and not busy, or on a ladder) and caps at 0.75 s. A jump needs a fresh press and
    /// headroom; a y of 5.5 against gravity of -20 peaks about 0.76 m up. Returning true lets the
    /// ladder branch detach.
    /// </summary>
    bool Jump() {
        if (_canLedgeClimb) return false;

        if (_jumpTimer < _jumpInterval * 1.5f)
            _jumpTimer += 1.0f * Time.deltaTime;
        if (canJump && _jumpTimer >= _jumpInterval) {
            if (CInput.GetButtonDown("Jump")) {
                if (!CheckCollisionUp()) {
                    Player_Character.Instance.Jump();

                    _targetVelocity.y = _jumpHeight;

                    _cameraMovement.PlayAnimationClip("Jump");

                    if (!crouched) {
                        _playerAudioManager.PlaySoundRange(_playerAudioManager.jump);
                    }

                    crouched = false;
                    _jumpTimer = 0;
                    CurrentState = "Jump";
                    return true;
                }
            }
        }
        return false;
    }

    void Sprint(float inputY) {
        // If the _player is sprinting and not crouched
        if (CanSprint && inputY > 0 && CInput.GetKey("Sprint")) {
            if (crouched) {
                if (!CheckCollisionUp()) {
                    _playerSpeed = runSpeed;
                    crouched = false;
                    sprinting = true;
                }
            } else {
                _playerSpeed = runSpeed;
                sprinting = true;
            }
        } else if (!crouched) {
            if (inputY < 0) {
                _playerSpeed = walkBackwardSpeed;
            } else {
                _playerSpeed = walkSpeed;
            }
        }
    }

    /// <summary>
    /// Press mode: each latched press flips crouch and consumes the latch, so a stand-up attempt
    /// without headroom drops that press. Hold mode: crouched while held, and after release the
    /// player stands as soon as there is headroom, checked every frame.
    /// </summary>
    void Crouch() {
        if (!_crouchToggle) {
            if (_crouchButtonDown) {
                _crouchButtonDown = false;
                if (crouched) {
                    if (!CheckCollisionUp()) {
                        crouched = false;
                        _playerSpeed = walkSpeed;
                    }
                } else {
                    crouched = true;
                    _playerSpeed = crouchSpeed;
                }
            }
        } else {
            if (_crouchButtonDown) {
                crouched = true;
                _playerSpeed = crouchSpeed;
            } else {
                if (!CheckCollisionUp()) {
                    crouched = false;
                    _playerSpeed = walkSpeed;
                }
            }
        }
    }

    /// <summary>
    /// First turns crouch input into the latch, then sizes the controller. Priority runs ledge
    /// climb (standing), then crouch or vehicle, then water (swim height), then standing when not
    /// on a ladder. The height is compared first because each resize also nudges the player up.
    /// </summary>
    void ToggleCrouch() {
        if (!_crouchToggle) {
            if (CInput.GetButtonDown("Crouch")) {
                _crouchButtonDown = true;
            }
        } else {
            if (CInput.GetButton("Crouch")) {
                _crouchButtonDown = true;
            } else if (CInput.GetButtonUp("Crouch")) {
                _crouchButtonDown = false;
            }
        }

        if (climbingLedge) {
            if (_characterController.height != _playerControllerHeight) {
                CrouchController(_playerControllerHeight);
            }
        } else if (crouched || Vehicle != null) {
            if (_characterController.height != _crouchControllerHeight) {
                CrouchController(_crouchControllerHeight);
            }
        } else if (inWater) {
            if (_characterController.height != _swimHeight) {
                CrouchController(_swimHeight);
            }
        } else if (_characterController.height != _playerControllerHeight && !isClimbingLadder) {
            CrouchController(_playerControllerHeight);
        }
    }

    /// <summary>
    /// Change crouching to a certain value
    /// </summary>
    /// <param name="height"></param>
    void CrouchController(float height) {

        // The 0.1 lift keeps a growing capsule out of the ground. Centre y = -(1.8 - height)/2
        // keeps the capsule bottom fixed: at 1.2 the centre is -0.3 and the bottom is -0.3 - 0.6 =
        // -0.9, the same as standing.
        _transform.position += transform.up * 0.1f;
        _characterController.height = height;
        _characterController.center = new Vector3(0, -(_playerControllerHeight - height) / 2f, 0);
    }

    void CheckInWater() {
        // touchingWater compares the point half the standing height below the origin with the
        // ocean height. inWater is then decided from the capsule centre: at or below the ocean,
        // the player swims unless grounded or the camera is above water with ground below; above
        // it, swimming stops once ground is under the player. grounded here is from the previous
        // frame's Move.
        touchingWater = _transform.position.y - (_playerControllerHeight * 0.5f) < _oceanHeight;
        // Check if _player is floating above ocean
        if ((_transform.position.y + _characterController.center.y) <= _oceanHeight) {
            //Check if already on floor (GROUNDED) or grounded while floating
            if (isFloating) {
                if (grounded || CheckCollisionDown()) {
                    //Player is on ground, start swimming
                    inWater = false;
                } else {
                    inWater = true;
                }
                //Player is in the water - add different checks
            } else if ((!grounded && !CheckCollisionDown())) {
                inWater = true;
                //Player Head Check - in water
            } else if (Cameras.Main.transform.position.y <= _oceanHeight) {
                inWater = true;
            }

        } else if (grounded || CheckCollisionDown()) {
            //Player is not touching the water, or is on ground, stop swimming
            inWater = false;
        }

        //Check the players state
        if (!grounded && inWater) {
            // In water and not grounded, a camera under the ocean means diving (with a quick gasp
            // when switching from floating), otherwise floating; in every other case isFloating is
            // cleared.
            if (Cameras.Main.transform.position.y <= _oceanHeight) {
                //Player is below ocean height, start diving
                if (isFloating)
                    _playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Quick);
                isFloating = false;
            } else {
                //Player is above ocean height, start floating
                isFloating = true;
            }
        } else {
            isFloating = false;
        }
    }

    /// <summary>
    /// Checks the height of the ocean at position.
    /// </summary>
    /// <returns>The height of the ocean at position.</returns>
    void CheckOceanHeight() {
        // Samples the Ocean wave height at the player's x and z. The cosine adds ±0.1 with a
        // period of about 3.14 s.
        _oceanHeight = Ocean.Instance.QueryWaves(_transform.position.x, transform.position.z) + _playerFloatOffset;
        //Add in wave motion
        _oceanHeight += Mathf.Cos(Time.time * 2) * 0.1f;
        //If above water for long - stop swimming
        if (_aboveWaterTime < 4)
            _aboveWaterTime += Time.deltaTime;
    }

    /// <summary>
    /// Checks the collision up.
    /// </summary>
    /// <returns><c>true</c>, if collision up was checked, <c>false</c> otherwise.</returns>
    bool CheckCollisionUp() {
        // The sphere of controller radius travels _CCRayDist minus the radius, so its far edge
        // reaches half the height plus skin above the centre, just past the capsule top. It uses
        // this frame's _playerPosition, so it is only meaningful after Update sets it.
        Ray ray = new Ray(_playerPosition, _transform.up);
        float rayDist = _CCRayDist - _characterController.radius;
        return Physics.SphereCast(ray, _characterController.radius, rayDist, clipMask.value);
    }

    /// <summary>
    /// Checks the collision down.
    /// </summary>
    /// <returns><c>true</c>, if collision down was checked, <c>false</c> otherwise.</returns>
    bool CheckCollisionDown() {
        // Mirror of CheckCollisionUp along the player's down axis, with the same reach.
        Ray ray = new Ray(_playerPosition, -_transform.up);
        float rayDist = _CCRayDist - _characterController.radius;
        return Physics.SphereCast(ray, _characterController.radius, rayDist, clipMask.value);
    }

    /// <summary>
    /// Called during Move. Only hits from downward movement with an upward normal count, and the
    /// most upward normal is kept; groundNormal starts at zero before each Move, so the first such
    /// hit is always taken.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit) {
        // Hack fix for slope detection
        if (hit.normal.y > 0 && hit.normal.y > groundNormal.y && hit.moveDirection.y < 0) {
            // shortest up-vector under all collision scales;
            groundNormal = hit.normal;
        }
    }

    /// <summary>
    /// True when the surface is steeper than slopeLimit (75°, so normal y ≤ about 0.259). A zero
    /// groundNormal also passes, which is why the caller also requires y != 0.
    /// </summary>
    bool TooSteep() {
        return groundNormal.y <= Mathf.Cos(_characterController.slopeLimit * Mathf.Deg2Rad);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets a flag that Save persists and Load restores.
    /// </summary>
    public void SetFlippers() { HasFlippers = true; }

    /// <summary>
    /// Sets a flag that Save persists and Load restores.
    /// </summary>
    public void SetGoggles() { HasGoggles = true; }

    /// <summary>
    /// Sets the players speed for the intro
    /// </summary>
    public void IntroSceneSetup() {
        // Lowers walk, run and swim speeds and disables jumping; crouch, swim-backward, slide and
        // ladder speeds are left unchanged, and nothing here restores the values.
        walkSpeed = 1.0f;
        walkBackwardSpeed = 0.5f;
        runSpeed = 1.0f;
        swimSpeed = 1.0f;
        diveSpeed = 1.0f;
        canJump = false;
    }

    #endregion

    #region ISaveable
    /// <summary>
    /// Serializes all of the data needed to reconstruct this component
    /// </summary>
    /// <returns></returns>
    public JObject Save() {
        // The transform is stored under its type name; Load reads the same key, so the two must
        // stay in step.
        JObject data = new JObject();

        data.AddField(_transform.GetType().Name, JSerializer.Serialize(_transform));
        data.AddField("crouched", JSerializer.Serialize(crouched));
        data.AddField("hasFlippers", JSerializer.Serialize(HasFlippers));
        data.AddField("hasGoggles", JSerializer.Serialize(HasGoggles));
        return data;
    }

    /// <summary>
    /// Takes a JObject and creates the required data
    /// </summary>
    /// <param name="data"></param>
    public void Load(JObject data) {
        // Uses _transform directly, so Start must have run before Load.
        JObject playerData = data.GetField(_transform.GetType().Name);
        JSerializer.DeserializeInto(playerData, _transform);
        
        bool test = data.GetField("crouched").GetValue<bool>();
        // Only the flag is restored; ToggleCrouch adjusts the controller height on the next
        // Update.
        crouched = test;

        bool hasFlippers = data.GetField("hasFlippers").GetValue<bool>();
        HasFlippers = hasFlippers;

        bool hasGoggles = data.GetField("hasGoggles").GetValue<bool>();
        HasGoggles = hasGoggles;

        Debug.Log("PlayerMovement:: Loaded.");
    }

    #endregion
}
