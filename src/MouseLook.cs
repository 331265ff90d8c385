/*
 * Turns its transform from mouse input: the vertical axis accumulates a pitch and the horizontal
 * axis a yaw, and each frame the rotation eases toward them at a rate set by the smoothing value.
 * While any Clamp_ flag is set, yaw and pitch are held inside limits that ClampViewToPos picks
 * from the flags, relative to the vector passed to it. Otherwise only pitch is limited, to ±85°.
 * LoadSettings, run in Start, turns option values into smoothing, sensitivity and inversion, and
 * records the sensitivity that ResetAimAssist restores after DoAimAssist has lowered it.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/MouseLook")]
public class MouseLook : Singleton<MouseLook>, IAimAssist
{
    private bool _invertMouseY = false;
    private float _smoothing = 0.5f;
    private float _sensitivityX = 5.0f;
    private float _sensitivityY = 5.0f;
    private float _aimAssistSensitivityX = 2.5f;
    private float _aimAssistSensitivityY = 2.5f;

    private Transform _transform;
    private float _rotationY = 0F;
    private float _rotationX = 0F;
    /// <summary>
    /// Smoothing used whenever a clamp flag is set, giving a lerp factor of deltaTime × 5.
    /// </summary>
    private const float _clampedSmoothing = 2f;
    private float _originalSensitivityX;
    private float _originalSensitivityY;
    private const float _minimumY = -85f;
    private const float _maximumY = 85f;
    [HideInInspector]
    public float _verticalMin = -40;
    [HideInInspector]
    public float _verticalMax = 40;
    [HideInInspector]
    public float _horizontalMin = -40;
    [HideInInspector]
    public float _horizontalMax = 40;
    Vector3 angle;

    [HideInInspector]
    public bool Clamp_Skinning;
    [HideInInspector]
    public bool Clamp_Ledge;
    [HideInInspector]
    public bool Clamp_Ladder;
    [HideInInspector]
    public bool Clamp_Watch;
    [HideInInspector]
    public bool Clamp_Intro;
    [HideInInspector]
    public bool Clamp_Default;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        // Aim assist restores these values until LoadSettings replaces them in Start.
        _originalSensitivityX = _sensitivityX;
        _originalSensitivityY = _sensitivityY;
    }

    private void Start()
    {
        LoadSettings();
    }

    public void LoadSettings()
    {
        // Sensitivity 0.5 maps to 2.5 + 2.5 = 5, matching the defaults. Smoothing divides the lerp
        // factor in Update, so MouseSmoothness 0.5 gives about 0.17 per frame at 60 fps, and 0
        // makes the factor infinite, which Lerp clamps to 1.
        _smoothing = Options.InputSettings.MouseSmoothness * 2f;
        _sensitivityX = 2.5f + (5.0f * Options.InputSettings.MouseSensitivity);
        _sensitivityY = 2.5f + (5.0f * Options.InputSettings.MouseSensitivity);
        _originalSensitivityX = _sensitivityX;
        _originalSensitivityY = _sensitivityY;
        _invertMouseY = Options.InputSettings.InvertY == Quality_OFF_ON.ON;

        Debug.Log("MouseLook:: Loaded from settings.");
    }

    [SerializeField]
    private LayerMask _aimAssistLayerMask;

    public float RotationY
    {
        get
        {
            return _rotationY;
        }
    }
    public float RotationX
    {
        get
        {
            return _rotationX;
        }
    }
    public LayerMask AimAssistLayerMask
    {
        get
        {
            return _aimAssistLayerMask;
        }
    }

    public void Update()
    {
        float _finalSmoothing = _smoothing;

        float m = CInput.GetAxis("Mouse Y") * _sensitivityY;
        // Without inversion, positive axis input lowers the pitch value, which in Unity's Euler
        // convention tilts the view up.
        _rotationY += _invertMouseY ? m : -m;

        // clamped rotation
        if (Clamp_Skinning || Clamp_Ledge || Clamp_Ladder || Clamp_Watch || Clamp_Intro || Clamp_Default)
        {
            // Limits come from the last ClampViewToPos call, so it must run after the flag is set.
            // Yaw is rebuilt from angle.y and written back there, so the stored value can pass the
            // limit by one frame's input: with ±20 and 18 + 5, angle.y holds 23 while _rotationX
            // is 20.
            _finalSmoothing = _clampedSmoothing;
            _rotationX = ClampAngle(angle.y, _horizontalMin, _horizontalMax);
            _rotationX += CInput.GetAxis("Mouse forward") * _sensitivityX;
            Vector3 test = angle;
            test.y = _rotationX;
            angle = test;
            _rotationX = ClampAngle(_rotationX, _horizontalMin, _horizontalMax);
            _rotationY = Mathf.Clamp(_rotationY, _verticalMin, _verticalMax);
        }
        // non-clamped rotation
        else
        {
            // Unclamped yaw accumulates without bound.
            _rotationX += CInput.GetAxis("Mouse forward") * _sensitivityX;
            _rotationY = Mathf.Clamp(_rotationY, _minimumY, _maximumY);
        }

        Quaternion xQuaternion = Quaternion.Euler(0, RotationX, 0);

        // A non-zero angle also turns the yaw by the look rotation toward that vector.
        if (angle != Vector3.zero)
        {
            xQuaternion *= Quaternion.LookRotation(angle);
        }

        Vector3 rotation = transform.eulerAngles;
        rotation.x = _rotationY;
        rotation.y = xQuaternion.eulerAngles.y;
        rotation.z = 0.0f;
        _transform.rotation = Quaternion.Lerp(_transform.rotation, Quaternion.Euler(rotation), Time.deltaTime * 10f / _finalSmoothing);
    }
    /// <summary>
    /// Performs a spherecast to determine if the camera is pointing at an object marked for AimAssist. If it is, we switch the mouse to the lower aim assist turn sensitivity.
    /// </summary>
    public void DoAimAssist()
    {
        Ray ray = new Ray(Cameras.Main.transform.position, Cameras.Main.transform.forward);
        const float radius = 2.0f;
        const float maxDistance = 30.0f;
        // Sphere of radius 2 cast up to 30 units along the main camera's view; a hit switches to
        // the fixed 2.5 aim-assist sensitivity whatever the user setting is.
        if (Physics.SphereCast(ray, radius, maxDistance, _aimAssistLayerMask.value))
        {
            _sensitivityX = _aimAssistSensitivityX;
            _sensitivityY = _aimAssistSensitivityY;
        }
        else
        {
            ResetAimAssist();
        }
    }
    /// <summary>
    /// Resets the aim assist.
    /// </summary>
    public void ResetAimAssist()
    {
        // This restores the values from the last LoadSettings, so the user's sensitivity is
        // kept after a reset.
        _sensitivityX = _originalSensitivityX;
        _sensitivityY = _originalSensitivityY;
    }

    public void ClampViewToPos(Vector3 rotationAngle)
    {
        angle = rotationAngle;
        // The first set flag wins, in this order; with none set, the ±20° default limits apply.
        if (Clamp_Skinning)
        {
            _verticalMin = -15;
            _verticalMax = 15;
            _horizontalMin = -15;
            _horizontalMax = 15;
        }
        else if (Clamp_Ledge)
        {
            _verticalMin = -35;
            _verticalMax = _maximumY;
            _horizontalMin = -25;
            _horizontalMax = 25;
        }
        else if (Clamp_Ladder)
        {
            _verticalMin = _minimumY;
            _verticalMax = 55;
            _horizontalMin = -90;
            _horizontalMax = 90;
        }
        else if (Clamp_Watch)
        {
            _verticalMin = -20;
            _verticalMax = 20;
            _horizontalMin = -20;
            _horizontalMax = 20;
        }
        else if (Clamp_Intro)
        {
            _verticalMin = -60;
            _verticalMax = 60;
            _horizontalMin = -90;
            _horizontalMax = 90;
        }
        // else use the default settings
        else
        {
            _verticalMin = -20f;
            _verticalMax = 20f;
            _horizontalMin = -20f;
            _horizontalMax = 20f;
        }
    }

    private float ClampAngle(float angle, float min, float max)
    {
        // Only one 360° step is removed before clamping, e.g. 370 becomes 10 and −400 becomes −40,
        // and the result is then clamped into [min, max].
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return angle = Mathf.Clamp(angle, min, max);
    }
}
