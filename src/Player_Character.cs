/*
 * Drives the player's animator and Final IK rig from PlayerMovement state. Update snaps the
 * character to a smoothed copy of the current position anchor and sets layer weights, the holding
 * and watch parameters and the arm IK weights. LateUpdate then places a smoothed aim target ahead
 * of the camera for the AimIK solver. Moving maps ladder, water, ground or airborne state plus
 * input axes to animator floats. The coroutine methods play clips looked up by name in the
 * override controller, and keep _playingAnimation true while they run, which freezes CheckWatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Crafting;
using Prinelix.Utilities;

using MovementEffects;

using PathologicalGames;

using UnityEngine;
using UnityEngine.Serialization;

using RootMotion.FinalIK;
using Prinelix.Events;

/// <summary>
/// Controls player movement, and provides information about player's actions
/// </summary>
public class Player_Character : Singleton<Player_Character>
{
    //Animation/IK Control
    [SerializeField] private bool _playingAnimation;
    [SerializeField] private Animator _animatorController;
    [SerializeField] private Transform _leftHand;
    public AnimatorOverrideController _animatorOverrideController;

    //References
    private Transform _transform;
    private Transform _camTrans;
    private PlayerMovement _playerMovement;
    private Holder _holder;

    //Movement Control
    private Vector3 playerVelocity;
    private Vector3 playerLocalVelocity;
    private float playerVelocitySpeed;
    private float _mouseTurning;

    //Target Follow
    [SerializeField] private Transform _playerCharacterPosition;         //Where the main character sits, where the camera is
    [SerializeField] private Transform _currentCharacterPosition;       //Where the character is right now, usually PlayerCharacterPosition

    //IKs

    //Body
    [SerializeField] private LimbIK Left_Arm; //body IK
    [SerializeField] private LimbIK Right_Arm; //body IK
    [SerializeField] private LimbIK Left_Leg; //body IK
    [SerializeField] private LimbIK Right_Leg; //body IK

    [SerializeField] private LookAtIK Neck; //body IK
    [SerializeField] private AimIK _aimIK; //body IK
    [SerializeField] private Transform _aimTarget; //body IK
    /// <summary>
    /// Smoothed world position that LateUpdate moves toward a point ahead of the camera and copies
    /// onto _aimTarget.
    /// </summary>
    private Vector3 _aimTargetSmooth; //body IK

    /// <summary>
    /// Smoothed anchor pose. Update lerps these toward _currentCharacterPosition and copies them
    /// onto this transform.
    /// </summary>
    private Vector3 _aimIKTargetPos; //body IK
    private Quaternion _aimIKTargetRot; //body IK

    //Arm IK
    public Transform watchTargetParent; //watch IK

    //Watch stuff
    private bool _canOpenWatch = true;
    /// <summary>
    /// When true, CheckWatch shows the watch whatever the key or climbing state, unless an
    /// animation is playing or the game is locked.
    /// </summary>
    public bool ForceWatch;

    //Aim Target
    [SerializeField] private Transform _aimTargetTransform;

    /// <summary>
    /// Multiplied by Time.deltaTime to give the per-frame lerp fraction for the aim target; at 60
    /// fps that is 0.25.
    /// </summary>
    private float armCameraFollowSmoothness = 15f;

    #region Init

    public bool PlayingAnimation
    {
        get { return _playingAnimation; }
    }

    public Animator AnimatorController
    {
        get { return _animatorController; }
    }

    public Transform LeftHand
    {
        get { return _leftHand; }
    }

    public Transform PlayerCharacterPosition
    {
        get { return _playerCharacterPosition; }
    }

    public Transform CurrentCharacterPosition
    {
        get { return _currentCharacterPosition; }
        set { _currentCharacterPosition = value; }
    }

    void Awake()
    {
        _transform = GetComponent<Transform>();
        // These lookups must succeed here, because Update and LateUpdate use the cached references
        // without checks.
        _playerMovement = Singleton<PlayerMovement>.Instance;
        _camTrans = Singleton<CameraMovement>.Instance.GetComponent<Transform>();
        _holder = FindObjectOfType<Holder>();
        // Wraps the animator's own controller, so clips can be looked up by state name in
        // PlayUseAnimation and PlayAnimation_Sequence; _animatorController must be assigned in the
        // inspector.
        _animatorOverrideController = new AnimatorOverrideController();
        _animatorOverrideController.runtimeAnimatorController = _animatorController.runtimeAnimatorController;
    }

    // Use this for initialization
    void Start()
    {
        SetupNeckIK();
        SetupWatchIK();
        // A FreezeWatchMenuEvent with Freeze true stops CheckWatch from opening the watch until an
        // event with Freeze false arrives.
        EventManager.AddListener<FreezeWatchMenuEvent>(EventManager_FreezeWatchMenu);
    }

    void EventManager_FreezeWatchMenu(FreezeWatchMenuEvent e)
    {
        _canOpenWatch = !e.Freeze;
    }

    #endregion

    void Update()
    {
        // Nothing is updated while a level loads, so all animator and IK values keep their last
        // state.
        if(LevelLoader.IsLoading) return;
        playerVelocity = _playerMovement.GetVelocity();
        playerVelocitySpeed = _playerMovement.GetVelocity().magnitude;
        if (_playerMovement.Vehicle == null)
        {
            // Velocity in the character's own space, so z is forward motion. In a vehicle it is
            // zeroed, so Moving sees no horizontal motion there.
            playerLocalVelocity = transform.InverseTransformDirection(playerVelocity);
        }
        else
        {
            playerLocalVelocity = Vector3.zero;
        }

        // Eases toward the mouse axis, or toward 0 while movement is busy, at 1.5 times deltaTime
        // per frame.
        _mouseTurning = Mathf.Lerp(_mouseTurning, _playerMovement.IsBusy ? 0f : CInput.GetAxis("Mouse forward"), Time.deltaTime * 1.5f);

        //If the player is climbing a ladder or ledge, we don't need any of this stuff, so just set it to 0
        if (!_playerMovement.isClimbingLadder && !_playerMovement.climbingLedge)
        {

            //Layer 1, which controls arms and leg positions - default 1
            _animatorController.SetLayerWeight(1, 1);

            //Layer 2, which controls looking and head orientation - default 1
            _animatorController.SetLayerWeight(2, 1);

            //Layer 3, which controls facial animation - default 1
            _animatorController.SetLayerWeight(3, 1);
        }
        else
        {
            //Layer 1, which controls arms and leg positions - default 1
            _animatorController.SetLayerWeight(1, 0);

            //Layer 2, which controls looking and head orientation - default 1
            _animatorController.SetLayerWeight(2, 0);

            //Layer 3, which controls facial animation - default 1
            _animatorController.SetLayerWeight(3, 0);
        }

        // The bool is mirrored as a 0/1 float, so blend trees can use it.
        _animatorController.SetBool("HoldingItem", _holder.CheckCurrent());
        _animatorController.SetFloat("HoldingItemFloat", _animatorController.GetBool("HoldingItem") ? 1 : 0);

        //Check if Watch
        CheckWatch();

        // The left-arm IK weight ramps at 3.5 per second toward the watch pose, so a full ramp
        // from 0 to 1 takes about 0.29 s. It stops rising once past 1 and stops falling once at or
        // below 0.
        if (_animatorController.GetFloat("watch") > 0.1f)
        {
            if (LeftHand_IK_Weight <= 1)
                LeftHand_IK_Weight += 3.5f * Time.deltaTime;
        }
        else
        {
            if (LeftHand_IK_Weight > 0)
                LeftHand_IK_Weight -= 3.5f * Time.deltaTime;
        }

        // The anchor pose is smoothed separately. At 60 fps position closes 25% of the gap per
        // frame and rotation about 13%.
        float posFollowSpeed = 15;
        float rotFollowSpeed = 8;
        //lowerSpeed = more camera swivel
        //higher speed = more aggressive rotation

        _aimIKTargetPos = Vector3.Lerp(_aimIKTargetPos, _currentCharacterPosition.position, Time.deltaTime * posFollowSpeed);
        _aimIKTargetRot = Quaternion.Lerp(_aimIKTargetRot, _currentCharacterPosition.rotation, Time.deltaTime * rotFollowSpeed);

        _transform.position = _aimIKTargetPos;
        _transform.rotation = _aimIKTargetRot;

        // The IK weights come from the public fields, so whatever other code writes into them
        // takes effect here each frame.
        Left_Arm.solver.IKPositionWeight = LeftHand_IK_Weight;
        Left_Arm.solver.IKRotationWeight = LeftHand_IK_Weight;

        Right_Arm.solver.IKPositionWeight = RightHand_IK_Weight;
        Right_Arm.solver.IKRotationWeight = RightHand_IK_Weight;

        // Both aim bones are reset to full weight every frame and only zeroed below while
        // climbing, so aiming comes back as soon as climbing ends.
        _aimIK.solver.bones[0].weight = 1.0f;
        _aimIK.solver.bones[1].weight = 1.0f;

        //IK, Arm Control
        //Disable during climbing
        if ((_playerMovement.climbingLedge || _playerMovement.isClimbingLadder))
        {
            _aimIK.solver.bones[0].weight = 0.0f;
            _aimIK.solver.bones[1].weight = 0.0f;
        }
    }

    void LateUpdate()
    {
        // Raises the aim target by 4.35 units locally while in water and puts it back to 0
        // otherwise.
        if (_playerMovement.inWater)
        {
            _aimTargetTransform.localPosition = new Vector3(_aimTargetTransform.localPosition.x, 4.35f,
                _aimTargetTransform.localPosition.z);
        }
        else
        {
            _aimTargetTransform.localPosition = new Vector3(_aimTargetTransform.localPosition.x, 0f,
                _aimTargetTransform.localPosition.z);
        }

        // The target sits 3.8 units above and 20 units in front of the camera. Running in
        // LateUpdate means it reads the camera after this frame's Update calls.
        _aimTargetSmooth = Vector3.Lerp(_aimTargetSmooth,
            _camTrans.position + _camTrans.up * 3.8f + _camTrans.forward * 20, Time.deltaTime * armCameraFollowSmoothness);

        _aimTarget.transform.position = _aimTargetSmooth;

        // The solver transform is first turned to face the target. The axis is then set to the
        // character's forward in that transform's local space.
        _aimIK.solver.transform.LookAt(_aimTarget);

        _aimIK.solver.axis = _aimIK.solver.transform.InverseTransformDirection(transform.forward);
        _aimIK.solver.IKPosition = _aimTarget.position;
    }

    #region Animation

    public void PlayIdleAnimation(AnimationType type)
    {
        // AnimationType.None maps to a null state name; any other value uses its enum name as the
        // state.
        PlayIdleAnimation(type == AnimationType.None ? null : type.ToString());
    }

    public void PlayIdleAnimation(string clipName)
    {
        _playingAnimation = false;

        // Layers 1 and 2 fade to their NULL state. The manual 0.1 s Update moves those fades along
        // before the base-layer crossfade to the requested clip starts.
        _animatorController.CrossFade("NULL", 0.2f, 1);
        _animatorController.CrossFade("NULL", 0.2f, 2);
        _animatorController.Update(0.1f);

        _animatorController.CrossFade(clipName, 0.2f);
    }

    public void PlayPickupAnimation()
    {
        _animatorController.CrossFade("Pickup Item", 0.2f);
    }

    public IEnumerator PlayUseAnimation(AnimationType type, float animationSpeed, float delay, Action Callback = null)
    {
        _playingAnimation = true;

        var typeName = type.ToString();
        // The state name is the enum name. A type with no clip in the override controller takes
        // the early exit below, which runs the callback at once.
        var clip = _animatorOverrideController[typeName];

        if (clip == null)
        {
            if (Callback != null)
                Callback();

            _playingAnimation = false;
            yield break;
        }

        // Clip length is scaled by the absolute speed. For example, a 2 s clip at speed -2 lasts 1
        // s.
        float animationLength = clip.length / Mathf.Abs(animationSpeed);
        // The delay works as a fraction here, e.g. a 2 s clip with delay 0.25 gives leftOver 1.5
        // s. The scaled delay plus leftOver adds up to the clip length.
        float useDelay = animationLength * delay;
        float leftOver = (animationLength - useDelay);

        _playingAnimation = true;
        RightHand_IK_Weight = 0f;

        if (animationSpeed == 0)
            animationSpeed = 1f;

        _animatorController.SetFloat("ItemReverseSpeed", animationSpeed);
        _animatorController.SetFloat("ItemUseSpeed", animationSpeed);
        // A negative speed starts the state at normalized time 1, so it plays backward from the
        // end.
        _animatorController.CrossFade(typeName, 0.1f, -1, animationSpeed < 0 ? 1 : 0);

        // The callback fires at the delay point, not at the end; _playingAnimation stays true for
        // the remaining time.
        yield return new WaitForSeconds(useDelay);
        if (Callback != null)
            Callback();

        if (leftOver > 0)
        {
            yield return new WaitForSeconds(leftOver);
        }

        _playingAnimation = false;
    }

    public float PlayAnimationAsync(string name)
    {
        // Gives a MEC coroutine a value to yield, so the caller waits until the named animation
        // sequence has finished.
        return Timing.WaitUntilDone(PlayAnimation(name));
    }

    public IEnumerator<float> PlayAnimation(string name)
    {
        return Timing.RunCoroutine(PlayAnimation_Sequence(name));
    }

    IEnumerator<float> PlayAnimation_Sequence(string clipName)
    {
        _playingAnimation = true;

        var animationLength = 0f;
        // If the override controller has no clip by this name, nothing plays and the flag clears
        // at once.
        var clip = _animatorOverrideController[clipName];

        if (clip != null)
        {
            _animatorController.CrossFade(clipName, 0.1f, -1, 0);
            animationLength = clip.length;

            yield return Timing.WaitForSeconds(animationLength);
        }

        _playingAnimation = false;
    }

    public IEnumerator PlayEventAnimation(string animationClip, float WaitTime = 0f, float AnimationSpeed = 1)
    {
        // Only holds _playingAnimation true for WaitTime seconds, which keeps CheckWatch from
        // changing the watch meanwhile.
        _playingAnimation = true;

        yield return new WaitForSeconds(WaitTime);

        _playingAnimation = false;
    }

    #endregion

    #region Tools

    public void ShowCurrentItem()
    {
        Holder.Instance.ShowCurrent();
        // Uses the current object's idle type, or None (a null state name) when no object is held
        // or it has been destroyed.
        PlayIdleAnimation(FISingleton<Holder>.Instance.CurrentObject.IsNullOrDestroyed() ? AnimationType.None : FISingleton<Holder>.Instance.CurrentObject.Idle);
    }

    public void HideCurrentItem()
    {
        Holder.Instance.HideCurrent();

        PlayIdleAnimation(null);
    }

    #endregion

    public void NoNull(bool value)
    {
        // Sets the animator's nonull bool directly.
        _animatorController.SetBool("nonull", value);
    }

    #region

    private void CheckWatch()
    {
        // During an animation or a locked game, the watch keeps whatever state it was last given.
        if (_playingAnimation || Game.State == PersistenceManager.GameState.Locked)
            return;

        // && binds tighter than ||, so ForceWatch alone is enough to show the watch, even while
        // climbing or frozen.
        if (CInput.GetKey("Watch") && _canOpenWatch && !_playerMovement.isClimbingLadder && !_playerMovement.climbingLedge || ForceWatch)
        {
            Singleton<PlayerWatch>.Instance.Show();
            _animatorController.SetFloat("watch", 1);
        }
        else
        {
            Singleton<PlayerWatch>.Instance.Hide();
            _animatorController.SetFloat("watch", 0);
        }
    }

    private void SetupNeckIK()
    {
        //This is for the neck, just a pseudo target for the neck, nothing special
        Transform Neck_IK_Target = (new GameObject("Neck_IK_Target")).GetComponent<Transform>();
        // Parented to the main camera one unit ahead, so the neck follows wherever the camera
        // looks without any per-frame update.
        Neck_IK_Target.transform.parent = Camera.main.GetComponent<Transform>();
        Neck_IK_Target.localPosition = new Vector3(0f, 0f, 1f);

        Neck.solver.target = Neck_IK_Target;
    }

    private void SetupWatchIK()
    {
        //This is for the watch, and is specific to the animations, so you always have to verify this local position and rotation
        Transform Watch_IK_Target = (new GameObject("Watch_IK_Target")).GetComponent<Transform>();
        Watch_IK_Target.transform.parent = watchTargetParent;
        Watch_IK_Target.localPosition = new Vector3(-0.233f, -0.053f, 0.155f);
        Watch_IK_Target.localRotation = Quaternion.Euler(new Vector3(45.794f, 180.9f, 353.9f));

        // The left arm aims at this target; Update's LeftHand_IK_Weight decides how far the arm
        // actually moves to it.
        Left_Arm.solver.target = Watch_IK_Target;
    }
    #endregion

    //Primary movement control, 
    public void Moving(float inputX, float inputY)
    {
        // Horizontal local velocity, so temp.z holds forward motion for the backward test.
        var temp = new Vector3(playerLocalVelocity.x, 0, playerLocalVelocity.z);

        //set heading, for turning animations
        _animatorController.SetFloat("Heading", inputX);

        //set direction, for leaning animations
        _animatorController.SetFloat("Direction", inputY);

        //set default for the rest
        _animatorController.SetFloat("crouch", 0);
        _animatorController.SetFloat("swim", 0);
        _animatorController.SetFloat("Climb", 0);
        _animatorController.SetFloat("fall", 0);

        // At most one branch below sets the parameters reset above again, so a state the player
        // has left drops to 0 on the next call. Speed stays 0 when no branch sets it, as when
        // sprinting while standing still.
        float speed = 0f;
        if (_playerMovement.isClimbingLadder && _playerMovement.activeLadder)
        {
            // Needs a Ladders component on the active ladder. Trees use Climb 2 and plain ladders
            // use Climb 1.
            if (_playerMovement.activeLadder.gameObject.GetComponent<Ladders>().isTree)
            {
                _animatorController.SetFloat("Climb", 2);
            }
            else
            {
                _animatorController.SetFloat("Climb", 1);
            }

            // Up or down speed on a ladder comes from the sign of local vertical velocity, with a
            // dead zone of ±0.005; for example, 0.003 gives 0.
            if (playerLocalVelocity.y > 0.005f)
            {
                speed = 1;
            }
            else if (playerLocalVelocity.y < -0.005f)
            {
                speed = -1;
            }
            else
            {
                speed = 0;
            }
        }
        else if (_playerMovement.inWater)
        {
            // Floating and submerged take the same values: swim 2 when horizontal speed exceeds
            // 0.01, otherwise 1.
            if (_playerMovement.isFloating)
            {
                if (temp.magnitude > 0.01)
                {
                    _animatorController.SetFloat("swim", 2);
                }
                else
                {
                    _animatorController.SetFloat("swim", 1);
                }
            }
            else
            {
                if (temp.magnitude > 0.01)
                {
                    _animatorController.SetFloat("swim", 2);
                }
                else
                {
                    _animatorController.SetFloat("swim", 1);
                }
            }
        }
        else if (_playerMovement.grounded)
        {
            // Sliding only sets the crouch pose; speed is still set by the branches below.
            if (_playerMovement.sliding)
            {
                _animatorController.SetFloat("crouch", 1);
            }

            // A vehicle counts as crouched, but its local velocity is zeroed in Update, so speed
            // ends up 0 there.
            if (_playerMovement.crouched || _playerMovement.Vehicle != null)
            {
                _animatorController.SetFloat("crouch", 1);

                if (temp.magnitude > 0.01)
                {
                    // A forward component below -0.01 counts as backing up and gives speed -1;
                    // sideways-only motion gives 1.
                    if (temp.z < -0.01)
                    {
                        speed = -1;
                    }
                    else
                    {
                        speed = 1;
                    }
                }
                else
                {
                    speed = 0;
                }
            }
            else if (_playerMovement.sprinting)
            {
                if (temp.magnitude > 0.01)
                {
                    speed = 2;
                }
            }
            else
            {
                if (temp.magnitude > 0.01)
                {
                    if (temp.z < -0.01)
                    {
                        speed = -1;
                    }
                    else
                    {
                        speed = 1;
                    }
                }
            }
        }
        else
        {
            // In the air, fall is only set while descending; rising keeps the 0 set at the top of
            // this method.
            if(playerVelocity.y < 0)
            {
                _animatorController.SetFloat("fall", 1);
            }
        }

        _animatorController.SetFloat("speed", speed);
    }

    public void Sliding()
    {
    }

    public IEnumerator ClimbAnimation()
    {
        // Holds LedgeClimb for 1.688 s, then hands control back to PlayerMovement. It only runs if
        // the caller starts it as a coroutine.
        _animatorController.SetFloat("LedgeClimb", 1);

        yield return new WaitForSeconds(1.688f);

        _animatorController.SetFloat("LedgeClimb", 0);

        Singleton<PlayerMovement>.Instance.FinishLedgeClimb();
    }

    public void Jump()
    {
        _animatorController.SetFloat("jump", 1);

        // jump is a pulse: set to 1 now and cleared by jumptimer after 0.617 s.
        this.StartCoroutine(jumptimer(0.617f));
    }

    IEnumerator jumptimer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        _animatorController.SetFloat("jump", 0);
    }

    public void Land()
    {
        // Both landing paths only clear fall. Moving also resets it on each call.
        _animatorController.SetFloat("fall", 0);
    }

    public void Fall_Land()
    {
        _animatorController.SetFloat("fall", 0);
    }

    //Float that should render the tool invisible or visible
    public float RightHand_IK_Weight = 0f;

    //float that determines how visible the watch is in the character's hands
    public float LeftHand_IK_Weight = 0f;
}
