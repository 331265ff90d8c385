/*
 * Keeps the cloud layer in step with the day cycle. Every frame it tints the cloud material from a
 * gradient at normalized time and, when volumetric clouds are available, feeds them colours and
 * sun and ambient strengths. Volumetric clouds need a Direct3D 11 device; without one they are
 * deactivated and treated as OFF whatever the options say. The quality option picks the sub-pixel
 * size, the iteration count and a shader keyword, and Atmosphere's day/night event swaps which
 * light the volumetric clouds use.
 */
using System;
using Prinelix;
using Prinelix.Events;
using UnityEngine;

public class AtmosphereClouds : MonoBehaviour
{
    [SerializeField]
    private Renderer _cloudsRenderer;

    [SerializeField]
    private Gradient _cloudColor;

    public kode80.Clouds.TimeOfDayKeyFrame[] keyFrames;
    private kode80.Clouds.kode80Clouds _volumetricClouds;
    private bool _volumetricCloudsOn;



    private void Start()
    {
        // Assumes a kode80Clouds component exists in the scene; the DX11 test is a prefix check on
        // the device version string.
        _volumetricClouds = FindObjectOfType<kode80.Clouds.kode80Clouds>();
        bool dx11 = SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 11");
        if (dx11)
        {
            _volumetricCloudsOn = true;
            // Subscribed only on DX11; OnDestroy unsubscribes under the same flag.
            Atmosphere.Instance.SunsetEvent += Atmosphere_SunsetEvent;
        }
        else
        {
            _volumetricCloudsOn = false;
            _volumetricClouds.gameObject.SetActive(false);
        }

        LoadOptions();
		EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        // Sorting is required because KeyFrameForAngle assumes the keyframes are in ascending
        // order of angle.
        SortKeyFrames();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        if (_volumetricCloudsOn && Atmosphere.Instance)
        {
            Atmosphere.Instance.SunsetEvent -= Atmosphere_SunsetEvent;
        }
    }

    private void EventManager_OptionsApplied(OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    public void LoadOptions()
    {
        // Without volumetric clouds the OFF branch runs regardless of the setting.
        switch (_volumetricCloudsOn ? Options.GraphicsSettings.Clouds : Quality_OFF_HIGH.OFF)
        {
            case Quality_OFF_HIGH.OFF:
                _volumetricClouds.enabled = false;
                // The ON and OFF keywords are always set as a pair so that only one is active;
                // changes to sharedMaterial affect every renderer that shares it.
                _cloudsRenderer.sharedMaterial.EnableKeyword("VOLUMETRIC_CLOUDS_OFF");
                _cloudsRenderer.sharedMaterial.DisableKeyword("VOLUMETRIC_CLOUDS_ON");
                break;
            case Quality_OFF_HIGH.LOW:
                _volumetricClouds.enabled = true;
                _volumetricClouds.subPixelSize = kode80.Clouds.kode80Clouds.SubPixelSize.Sub4x4;
                _volumetricClouds.maxIterations = 48;
                _cloudsRenderer.sharedMaterial.EnableKeyword("VOLUMETRIC_CLOUDS_ON");
                _cloudsRenderer.sharedMaterial.DisableKeyword("VOLUMETRIC_CLOUDS_OFF"); 
                break;
            case Quality_OFF_HIGH.MEDIUM:
                _volumetricClouds.enabled = true;
                _volumetricClouds.subPixelSize = kode80.Clouds.kode80Clouds.SubPixelSize.Sub4x4;
                _volumetricClouds.maxIterations = 64;
                _cloudsRenderer.sharedMaterial.EnableKeyword("VOLUMETRIC_CLOUDS_ON");
                _cloudsRenderer.sharedMaterial.DisableKeyword("VOLUMETRIC_CLOUDS_OFF");
                break;
            case Quality_OFF_HIGH.HIGH:
                _volumetricClouds.enabled = true;
                _volumetricClouds.subPixelSize = kode80.Clouds.kode80Clouds.SubPixelSize.Sub2x2;
                _volumetricClouds.maxIterations = 64;
                _cloudsRenderer.sharedMaterial.EnableKeyword("VOLUMETRIC_CLOUDS_ON");
                _cloudsRenderer.sharedMaterial.DisableKeyword("VOLUMETRIC_CLOUDS_OFF");
                break;
        }
        _volumetricClouds.DoDepth = Options.GraphicsSettings.CloudsOcclusion == Quality_OFF_ON.ON;
    }

    private void Atmosphere_SunsetEvent()
    {
        // Runs after Atmosphere has updated DayTime, so the clouds follow whichever light is now
        // active.
        _volumetricClouds.sunLight = (Atmosphere.Instance.DayTime) ? Atmosphere.Instance.SunIlluminary.Light : Atmosphere.Instance.MoonIlluminary.Light;
    }

    private void Update()
    {
        Color color = _cloudColor.Evaluate(GameTime.Instance.NormalizedTime);
        _cloudsRenderer.sharedMaterial.SetColor("_CloudColor", color);
        UpdateVolumetricCloudsColors();
        UpdateVolumetricCloudsLighting();
    }

    private void UpdateVolumetricCloudsColors()
    {
        if (!_volumetricCloudsOn) { return; }
        _volumetricClouds.cloudTopColor = _cloudColor.Evaluate(GameTime.Instance.NormalizedTime);
        // The base colour is read from the scene's ambient sky colour.
        _volumetricClouds.cloudBaseColor = RenderSettings.ambientSkyColor;
    }

    /// <summary>
    /// Interpolates between the keyframes that bracket the sun's local X Euler angle. With
    /// keyframes at 0, 30 and 90 and an angle of 45, below is 30, above is 90 and t = 15/60 = 0.25.
    /// Outside the range both lookups return the same end keyframe, so the range is zero and t
    /// falls back to 0.5, which gives that keyframe's values.
    /// </summary>
    private void UpdateVolumetricCloudsLighting()
    {
        if (!_volumetricCloudsOn || keyFrames.Length < 1) { return; }
        float angle = Atmosphere.Instance.SunIlluminary.Transform.localEulerAngles.x;
        kode80.Clouds.TimeOfDayKeyFrame below = KeyFrameBelowAngle(angle);
        kode80.Clouds.TimeOfDayKeyFrame above = KeyFrameAboveAngle(angle);
        float keyFrameAngleRange = above.angle - below.angle;
        float t = keyFrameAngleRange == 0f ? 0.5f : (angle - below.angle) / keyFrameAngleRange;
        _volumetricClouds.sunScalar = Mathf.Lerp(below.SunScalar, above.SunScalar, t);
        _volumetricClouds.ambientScalar = Mathf.Lerp(below.AmbientScalar, above.AmbientScalar, t);
    }

    public void SortKeyFrames()
    {
        Array.Sort(keyFrames, delegate(kode80.Clouds.TimeOfDayKeyFrame a, kode80.Clouds.TimeOfDayKeyFrame b) { return a.angle.CompareTo(b.angle); } );
    }

    private kode80.Clouds.TimeOfDayKeyFrame KeyFrameBelowAngle(float angle)
    {
        return KeyFrameForAngle(angle, false);
    }

    private kode80.Clouds.TimeOfDayKeyFrame KeyFrameAboveAngle(float angle)
    {
        return KeyFrameForAngle(angle, true);
    }

    /// <summary>
    /// Clamps to the first or last keyframe outside the range; otherwise it returns the lower or
    /// upper end of the first pair that brackets the angle. For example, with keyframes 0, 30 and
    /// 90, an angle of 30 matches the pair (0, 30).
    /// </summary>
    private kode80.Clouds.TimeOfDayKeyFrame KeyFrameForAngle(float angle, bool findGreaterThan)
    {
        if (keyFrames.Length == 0) { return null; }

        var first = keyFrames[0];
        var last = keyFrames[keyFrames.Length - 1];
        if (angle <= first.angle) { return first; }
        if (angle >= last.angle) { return last; }

        for (int i = 0; i < keyFrames.Length; i++)
        {
            first = keyFrames[i];
            last = (i < keyFrames.Length - 1) ? keyFrames[i + 1] : first;
            if (angle >= first.angle && angle <= last.angle)
            {
                return (findGreaterThan) ? last : first;
            }
        }

        return null;
    }
}
