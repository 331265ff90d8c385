/*
 * Moves and rotates the camera rig in LateUpdate so it trails a target transform, tilts with
 * strafing input, adds a random shake and eases toward the tilt of the platform or vehicle under
 * the player. Awake caches the player singletons and parents cameraGroup under _cameraRotation
 * with an identity local rotation, so all rotation computed here reaches the group through
 * _cameraRotation. Start defaults the target to the player camera position, subscribes to the
 * options and freeze events that OnDestroy unsubscribes, and reads the ocean rotation intensity.
 * ShakeCamera sets the shake state that LateUpdate then plays out over later frames.
 */
using System;
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Events;

public class CameraMovement : Singleton<CameraMovement>
{
    public Condition IsBusy; //used when camera does stuff like react to events

    /// <summary>
    /// Multiplies smoothDeltaTime in the rotation lerps; at 60 fps 0.0167 × 75 ≈ 1.25, which Lerp
    /// clamps to 1, so input tilt reaches its target almost at once and platform rotation is eased
    /// mainly by the intensity factor.
    /// </summary>
    private float _rotationSmoothness = 75f;

    [SerializeField]
    private bool _followPlayer = true;
    [SerializeField]
    private bool _enableCameraTilt = true;
    private bool _enableHeadBobbing = false;

    public Transform cameraGroup;
    [SerializeField]
    private Transform _cameraRotation; //to preserve original rotation
    private PlayerMovement _playerMovement;
    private PlayerStatistics _playerStatistics;
    private CharacterController _playerCapsule;
    private Transform _transform;
    private MouseLook _mouseLook;
    [SerializeField]
    private Transform _playerCameraPosition;
    [SerializeField]
    private Transform _currentCameraPosition;

    private float _bobbingTimer = 0f;
    private float _movementSpeed;
    private Vector3 _movementPosition;
    private const float _bobbingSpeed = 40f;
    private const float _bobbingAmount = 0.08f;
    /// <summary>
    /// Eased platform or vehicle rotation; it lerps back toward identity when the player stands on
    /// neither.
    /// </summary>
    private Quaternion movingPlatformRotation = Quaternion.identity;
    private float _shakeElapsed;
    private float _duration;
    private float _cameraShakeMagnitude;
    private float _oceanRotationIntensity;
    private Vector3 inputRotation;

    public MouseLook MouseLook { get { return _mouseLook; } }

    public Transform PlayerCameraPosition
    {
        get { return _playerCameraPosition; }
    }

    /// <summary>
    /// Target the rig follows; it must be non-null while LateUpdate runs, and any value other than
    /// the player camera position turns strafe tilt off.
    /// </summary>
    public Transform CurrentCameraPosition
    {
        get
        {
            return _currentCameraPosition;
        }
        set
        {
            _currentCameraPosition = value;
        }
    }

    /// <summary>
    /// When false, tilt is off and the target's local yaw is kept instead of being zeroed.
    /// </summary>
    public bool FollowPlayer
    {
        get
        {
            return _followPlayer;
        }

        set
        {
            _followPlayer = value;
        }
    }

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _mouseLook = Singleton<MouseLook>.Instance;
        _playerMovement = Singleton<PlayerMovement>.Instance;
        _playerStatistics = Singleton<PlayerStatistics>.Instance;
        _playerCapsule = _playerMovement.GetComponent<CharacterController>();

        //save original rotation
        cameraGroup.parent = _cameraRotation;
        cameraGroup.localRotation = Quaternion.identity;

        if (!_playerStatistics || !_playerMovement)
        {
            Debug.LogError("CameraMovement::Awake:: Missing components from player.");
        }
    }

    private void Start()
    {
        if (!_currentCameraPosition) _currentCameraPosition = _playerCameraPosition;

        EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        EventManager.AddListener<FreezeCameraEvent>(EventManager_FreezeCamera);

        LoadOptions();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        EventManager.RemoveListener<FreezeCameraEvent>(EventManager_FreezeCamera);
    }

    private void EventManager_OptionsApplied(OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    private void EventManager_FreezeCamera(FreezeCameraEvent e)
    {
        // Freezing confines and shows the cursor and disables mouse look; unfreezing locks and
        // hides the cursor and re-enables mouse look.
        Cursor.lockState = e.Freeze ? CursorLockMode.Confined : CursorLockMode.Locked;
        Cursor.visible = e.Freeze;
        Singleton<CameraMovement>.Instance.MouseLook.enabled = !e.Freeze;
    }

    public void LoadOptions()
    {
        // Runs at Start and again on every OptionsAppliedEvent; the stored value is 90% of the
        // option.
        _oceanRotationIntensity = Options.GeneralSettings.OceanRotationIntensity * .9f;

        Debug.Log("CameraMovement:: Loaded settings");
    }

    public void PlayAnimationClip(string clipName, bool crossFade = false, float crossFadeTime = 0.3f)
    {
    }

    void LateUpdate()
    {
        if (!_playerCapsule)
        {
            Debug.LogError("CameraMovement :: Update :: Missing components from player.");
            this.enabled = false;
        }
        else
        {
            float mouseFwd = CInput.GetAxis("Horizontal");
            float mouseSide = CInput.GetAxis("Vertical");
            float velocity = _playerCapsule.velocity.magnitude;

            if (Time.timeScale > 0 && Time.deltaTime > 0)
            {
                // Follow stiffness ramps from 0 toward 256 at 8 per second. At 60 fps the lerp
                // factor reaches 1 once the speed passes about 60, roughly 7.5 s after start, and
                // from then on the camera tracks the target exactly.
                _movementSpeed = Mathf.MoveTowards(_movementSpeed, 256, Time.smoothDeltaTime * 8f);
                _movementPosition = Vector3.Lerp(_movementPosition, _currentCameraPosition.position, Time.smoothDeltaTime * _movementSpeed);

                float rotTarget = 0f;
                float rotxTarget = 0f;
                float rotyTarget = 0f;
                //used to tilt camera when player moves side to side.
                if (_enableCameraTilt && _currentCameraPosition == _playerCameraPosition && _followPlayer)
                {
                    if (velocity > 0.2f)
                    {
                        // Horizontal input of 1 gives −2° roll and vertical input of 1 gives −0.1°
                        // pitch; rotyTarget stays 0.
                        rotTarget = -mouseFwd * 2f; //increase this number for more tilts
                        rotxTarget = -mouseSide / 10f;
                    }
                }

                float yPosMod = 0f;
                var finalPosition = _movementPosition + new Vector3(0f, yPosMod, 0f);

                if(_shakeElapsed < _duration)
                {
                    _shakeElapsed += Time.deltaTime;
                    // Progress is measured against a fixed 20 s rather than _duration, so damper
                    // stays 1 until 15 s have elapsed and reaches 0 at 20 s; a 2 s shake runs at
                    // full magnitude throughout.
                    float percentComplete = _shakeElapsed / 20.0f;
                    float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

                    // Fresh random offsets in [−magnitude, magnitude] are drawn each frame for
                    // world x and y.
                    float yOffset = UnityEngine.Random.value * 2.0f - 1.0f;
                    float xOffset = UnityEngine.Random.value * 2.0f - 1.0f;
                    yOffset *= _cameraShakeMagnitude * damper;
                    xOffset *= _cameraShakeMagnitude * damper;
                    finalPosition += new Vector3(yOffset, xOffset, 0);          
                }

                Transform operatingPosition;
                if (_playerMovement.Vehicle != null) operatingPosition = _playerMovement.Vehicle.Vehicle.OperatingPosition;
                else operatingPosition = _playerMovement.activePlatform;

                var rot = Vector3.zero;
                float intensity = _oceanRotationIntensity;

                if (operatingPosition != null)
                {
                    // Yaw is dropped so only pitch and roll carry over; a negative dot means the
                    // platform's up points downward, and 180° is then subtracted from the roll.
                    var upRotation = Vector3.Dot(operatingPosition.up, Vector3.up);
                    rot = operatingPosition.rotation.eulerAngles;
                    rot.y = 0f;
                    if (upRotation < 0)
                    {
                        rot.z -= 180f;
                    }
                }
                else
                {
                    // With no platform, rot stays zero and the rotation eases back to level at a
                    // fixed 0.3 rate, about 0.375 of the remaining angle per frame at 60 fps.
                    intensity = .3f;
                }

                movingPlatformRotation = Quaternion.Lerp(movingPlatformRotation, Quaternion.Euler(rot), Time.smoothDeltaTime * _rotationSmoothness * intensity);

                _transform.position = finalPosition;
                inputRotation = Vector3.Lerp(inputRotation, new Vector3(rotxTarget, rotyTarget, rotTarget), Time.smoothDeltaTime * _rotationSmoothness);
                var localRot = _currentCameraPosition.localEulerAngles;
                if (_followPlayer)
                {
                    localRot.y = 0f;
                }

                // Composed as target local rotation, then input tilt, then platform rotation.
                var combinedRot = (Quaternion.Euler(localRot) * Quaternion.Euler(inputRotation));
                _cameraRotation.localRotation = combinedRot * movingPlatformRotation;
            }
        }
    }

    public void LookAtPosition(Vector3 pos, float duration, float speed)
    {
    }

    public void ShakeCamera(float duration, float magnitude)
    {
        _shakeElapsed = 0.0f;
        _duration = duration;
        _cameraShakeMagnitude = magnitude;
    }
}
