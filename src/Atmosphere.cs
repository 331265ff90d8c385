/*
 * Drives a day/night sky that follows the main camera. Each frame it recentres the sky on the
 * camera and computes a sun elevation and azimuth from latitude, longitude, a day value and
 * GameTime's clock. It then places the sun and moon lights on opposite sides of a sphere and picks
 * which one is lit. Ambient, ground and light colours come from gradients sampled at GameTime's
 * normalized time, then are adjusted for any current storm event and for an underwater camera.
 * Scattering textures and constants are pushed into the sky-dome, fog and BRDF materials, and the
 * BRDF material is blitted into a render texture that shaders read as _SkyMap.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

public class Atmosphere : Singleton<Atmosphere>, ISaveable
{
    /// <summary>
    /// Handles the illumination (lighting) of the Atmosphere component.
    /// </summary>
    [Serializable]
    public class Illuminary
    {
        [SerializeField]
        private GameObject _gameObject;                             public GameObject GameObject { get { return _gameObject; } }

        private Transform _transform;
        public Transform Transform 
        {
            get
            {
                // Caches the transform on first access; this assumes _gameObject is assigned.
                if (!_transform) { _transform = _gameObject.transform; }
                return _transform;
            }
        }

        public Light Light;
        public Renderer Renderer;



        /// <summary>
        /// Upper bound for the light's intensity; CalculateSunAndMoonColor ramps the light up to
        /// this value near the horizon.
        /// </summary>
        [SerializeField, Range(0f, 8f)]
        private float _intensity;                                   public float Intensity { get { return _intensity; } }

        [SerializeField]
        private Gradient _gradient;                                 public Gradient Gradient { get { return _gradient; } }



        [SerializeField]
        private List<MonoBehaviour> _effects;                       public List<MonoBehaviour> Effects { get { return _effects; } set { _effects = value; } }



        public void Enable()
        {
            Light.enabled = true;
            if (Renderer) Renderer.enabled = true;
            // Effects stay off while the camera is underwater even though the light itself is
            // switched on; Cameras_ToggleUnderwater turns them back on when the camera leaves the
            // water.
            if (!Cameras.IsUnderwater)
            {
                EnableEffects();
            }
        }

        public void Disable()
        {
            Light.enabled = false;
            if (Renderer) Renderer.enabled = false;
            DisableEffects();
        }

        /// <summary>
        /// Replaces the serialized effect list with the first Sunshafts component on the main
        /// camera whose SunTransform is this light's transform. If none matches, the list is left
        /// as it was.
        /// </summary>
        public void GetEffects()
        {
            Sunshafts[] effects = Cameras.Main.GetComponents<Sunshafts>();
            for (int i = 0; i < effects.Length; i++)
            {
                if (effects[i].SunTransform == Transform)
                {
                    _effects = new List<MonoBehaviour>() { effects[i] };
                    break;
                }
            }
        }

        /// <summary>
        /// Both EnableEffects and DisableEffects expect _effects to be non-null.
        /// </summary>
        public void EnableEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].enabled = true;
            }
        }

        public void DisableEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].enabled = false;
            }
        }
    }




    [SerializeField]
    private Illuminary _sunIlluminary;                      public Illuminary SunIlluminary { get { return _sunIlluminary; } }

    [SerializeField]
    private Illuminary _moonIlluminary;                     public Illuminary MoonIlluminary { get { return _moonIlluminary; } }

    /// <summary>
    /// Which light counts as current follows _dayTime, which CalculateSunAndMoonColor updates from
    /// the sign of the altitude.
    /// </summary>
    public Illuminary CurrentIlluminary { get { return _dayTime ? _sunIlluminary : _moonIlluminary; } }

    [SerializeField]
    private MeshRenderer _skyDome;
    private bool _dayTime;                                  public bool DayTime { get { return _dayTime; } }
    /// <summary>
    /// Set in Awake to 99% of the sky dome's X scale, and used as the distance of both the sun and
    /// the moon from the sky centre.
    /// </summary>
    private float _sunOrbitRadius;

    /// <summary>
    /// Elevation in radians, written by CalculateSunAndMoonColor; a positive value means day.
    /// </summary>
    private float _altitude;                                public float Altitude { get { return _altitude; } }

    private float _latitude = 0f;
    private float _longitude = 0f;
    /// <summary>
    /// Day value fed into the trigonometric terms of CalculateSunAndMoonPosition; latitude and
    /// longitude are in degrees.
    /// </summary>
    private float _date = 180f;

    [SerializeField]
    private Gradient _skyColorPolariser;

    [SerializeField]
    private Gradient _ambientSkyColorGradient;

    [SerializeField]
    private Gradient _ambientGroundColorGradient;                           public Gradient AmbientGroundColorGradient { get { return _ambientGroundColorGradient; } }

    [SerializeField]
    private Gradient _ambientUnderwaterGroundColorGradient;                 public Gradient AmbientUnderwaterGroundColorGradient { get { return _ambientUnderwaterGroundColorGradient; } }

    [SerializeField]
    private ReflectionProbe _environmentReflectionProbe;

    private Material _skydomeMaterial;
    [SerializeField]
    private Material _fogMaterial;

    [SerializeField, HideInInspector]
    private Texture2D _transmittance;                       public Texture2D Transmittance { get { return _transmittance; } }

    [SerializeField, HideInInspector]
    private Texture2D _inscatter;                           public Texture2D Inscatter { get { return _inscatter; } }

    /// <summary>
    /// 3D version of _inscatter built by ConvertLookUpTable; this texture, not the 2D one, is bound
    /// as _Inscatter.
    /// </summary>
    private Texture3D _inscatterEncoded;

    [SerializeField, HideInInspector]
    private Texture2D _irradiance;                          public Texture2D Irradiance { get { return _irradiance; } }


    [SerializeField, Range(0f, 1f)]
    private float _mieG = 0.85f;

    [SerializeField]
    private RenderTexture _atmosphereBRDFTexture;

    private Material _atmosphereBRDFMaterial;

    /// <summary>
    /// Rebuilt from _ambientSkyColorGradient at the start of each Update, then blended and scaled
    /// in CalculateSunAndMoonColor before it is written to RenderSettings.
    /// </summary>
    private Color _ambientLightColor;

    private Transform _transform;

    private Transform _mainCameraTransform;                 

    private Sunshine _sunshine;

    public event EmptyEventHandler SunsetEvent;
    /// <summary>
    /// Raised on every day/night change in either direction, not only at sunset.
    /// </summary>
    protected virtual void OnSunsetEvent() { if (SunsetEvent != null) SunsetEvent(); }



    /// <summary>
    /// Order matters here: the inscatter LUT must be converted before InitializeMaterial binds it.
    /// The BRDF material is created only if its shader is found; otherwise it stays null and later
    /// steps skip it.
    /// </summary>
    private void Awake()
    {
        _transform = GetComponent<Transform>();
        _mainCameraTransform = Cameras.Main.transform;
        _sunOrbitRadius = _skyDome.transform.localScale.x * 0.99f;
        _sunIlluminary.GetEffects();
        _moonIlluminary.GetEffects();
        ConvertLookUpTable(_inscatter);
        InitializeShaders();
        _sunIlluminary.Light.shadowStrength = 0.98f;
        _moonIlluminary.Light.shadowStrength = 0.98f;
        RenderSettings.ambientIntensity = 1f;
        _skydomeMaterial = _skyDome.sharedMaterial;
        InitializeMaterial(_skydomeMaterial);
        Shader atmosphereBRDFShader = Shader.Find("BravaNia/Atmosphere/Atmosphere BRDF");
        if (atmosphereBRDFShader)
        {
            _atmosphereBRDFTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGBHalf);
            _atmosphereBRDFTexture.filterMode = FilterMode.Trilinear;
            _atmosphereBRDFMaterial = new Material(atmosphereBRDFShader);
            InitializeMaterial(_atmosphereBRDFMaterial);
        }
        else { Debug.LogError("Atmosphere::Start(): Atmosphere BRDF Shader could not be found."); }
    }

    private void Start()
    {
        _sunshine = Sunshine.Instance;

        GameTime.Instance.HourChanged += GameTime_HourChanged;
        Cameras.Instance.ToggleUnderwater += Cameras_ToggleUnderwater;

        LoadOptions();
        EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
    }

    private void OnDestroy()
    {
        // Only the BRDF material is created by this class, so only it is destroyed here. Event
        // handlers are removed only from singletons that still exist.
        BravaNia.DestroyImmediate(_atmosphereBRDFMaterial);
        EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        if (GameTime.Instance) { GameTime.Instance.HourChanged -= GameTime_HourChanged; }
        if (Cameras.Instance) { Cameras.Instance.ToggleUnderwater -= Cameras_ToggleUnderwater; }
    }



    private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    public void LoadOptions()
    {
        bool dx11support = SystemSpecs.CheckDirectX11Support();
        // The reflection probe is active only with DirectX 11 support and a preset other than NONE
        // or LOW. In that case it is rerendered at once and every 15 game minutes through
        // InvokeRepeating, called by method name.
        if (dx11support && Options.GraphicsSettings.Preset != Quality_Preset.NONE && Options.GraphicsSettings.Preset != Quality_Preset.LOW)
        {
            _environmentReflectionProbe.gameObject.SetActive(true);
            InvokeRepeating("UpdateEnvironmentReflectionProbe", 0f, GameTime.OneGameMinute * 15);
        }
        else
        {
            _environmentReflectionProbe.gameObject.SetActive(false);
            // CancelInvoke with no argument stops every pending Invoke on this component, which
            // here is the probe refresh.
            CancelInvoke();
        }
    }



    public void UpdateEnvironmentReflectionProbe()
    {
        _environmentReflectionProbe.RenderProbe();
    }



    private void GameTime_HourChanged(float hours)
    {
        UpdateEnvironmentReflectionProbe();
    }

    /// <summary>
    /// Leaving the water re-enables only the effects of the light that matches the current
    /// _dayTime; entering the water disables both lights' effects.
    /// </summary>
    private void Cameras_ToggleUnderwater(bool underwater)
    {
        if (underwater)
        {
            _sunIlluminary.DisableEffects();
            _moonIlluminary.DisableEffects();
        }
        else
        {
            if (_dayTime)
            {
                _sunIlluminary.EnableEffects();
                _moonIlluminary.DisableEffects();
            }
            else
            {
                _sunIlluminary.DisableEffects();
                _moonIlluminary.EnableEffects();
            }
        }
    }

    /// <summary>
    /// Rearranges a 2D strip of 16 square tiles laid side by side into a Texture3D that is 16 wide,
    /// height tall and 16 deep. The texture is accepted only when its height equals
    /// floor(sqrt(width)), for example 256x16.
    /// </summary>
    private void ConvertLookUpTable(Texture2D texture)
    {
        if (texture)
        {
            if (texture.height != Mathf.FloorToInt(Mathf.Sqrt(texture.width)))
            {
                Debug.LogWarning("Atmosphere::ConvertLookUpTable(): The given 2D texture " + texture.name + " cannot be used as a 3D LUT.");
                return;
            }

            int size = 16;
            int width = size;
            int height = texture.height;
            int depth = size;
            var oldPixels = texture.GetPixels();
            var newPixels = new Color[oldPixels.Length];

            // For a 256x16 input, source pixel (x = i + 16k, y = j) moves to voxel (i, j, k), so
            // each 16-pixel tile becomes one depth slice.
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                        newPixels[i + (j * size) + (k * size * height)] = oldPixels[i + (j * size * depth) + (k * size)];

            // Releases any previous 3D texture before replacing it.
            if (_inscatterEncoded) { DestroyImmediate(_inscatterEncoded); }
            _inscatterEncoded = new Texture3D(width, height, depth, TextureFormat.RGBAHalf, false);
            _inscatterEncoded.wrapMode = TextureWrapMode.Clamp;
            _inscatterEncoded.filterMode = FilterMode.Trilinear;
            _inscatterEncoded.SetPixels(newPixels);
            _inscatterEncoded.Apply();
        }
        else { Debug.LogError("Atmosphere::ConvertLookUpTable(): Couldn't load 3D LUT texture. Texture3D will be disabled."); }
    }

    private void InitializeShaders()
    {
        Shader.SetGlobalFloat("_RandomSeed", UnityEngine.Random.Range(0f, 1000f));
        Shader.SetGlobalFloat("_SkyFade", 0f);
        Shader.SetGlobalFloat("_StormFade", 0f);
    }

    /// <summary>
    /// Null materials are ignored, so the BRDF material can be passed even when its shader was not
    /// found.
    /// </summary>
    public void InitializeMaterial(Material material)
    {
        if (!material) { return; }
        material.SetTexture("_Transmittance", _transmittance);
        material.SetTexture("_Inscatter", _inscatterEncoded);
        material.SetTexture("_Irradiance", _irradiance);
        material.SetFloat("_MieG", _mieG);
        material.SetFloat("Rg", 6360000.0F);
        material.SetFloat("Rt", 6420000.0F);
        material.SetFloat("Rl", 6421000.0F);
        material.SetFloat("RES_R", 16.0F);
        material.SetFloat("RES_MU", 16.0F);
        material.SetFloat("RES_MU_S", 16.0F);
        material.SetFloat("RES_NU", 1.0F);
    }



    /// <summary>
    /// CalculateAmbientColor must run before CalculateSunAndMoonPosition because the colour pass
    /// blends and scales _ambientLightColor in place. Resetting it from the gradient each frame
    /// keeps those adjustments from compounding across frames. The materials are refreshed before
    /// the BRDF blit so that it uses the current values.
    /// </summary>
    private void Update()
    {
        ClampSkyPosition();
        CalculateAmbientColor();
        CalculateSunAndMoonPosition();
        InitializeMaterial(_skydomeMaterial);
        InitializeMaterial(_fogMaterial);
        InitializeMaterial(_atmosphereBRDFMaterial);
        ComputeAtmosphereLookupTexture();
        Shader.SetGlobalTexture("_SkyMap", _atmosphereBRDFTexture);
        Shader.SetGlobalColor("_SunColor", _sunIlluminary.Light.color.linear);
        Shader.SetGlobalFloat("_SunIntensity", _sunIlluminary.Light.intensity);
        Shader.SetGlobalVector("_SunPosition", _sunIlluminary.Transform.position);
        // Each light looks at the sky centre, so its negated forward vector points from the centre
        // toward the body.
        Shader.SetGlobalVector("_SunDirection", _sunIlluminary.Transform.forward * -1f);
        Shader.SetGlobalVector("_MoonDirection", _moonIlluminary.Transform.forward * -1f);
    }

    /// <summary>
    /// Keeps the sky centred horizontally under the camera at height zero, so the sun and moon
    /// positions derived from _transform follow the player.
    /// </summary>
    private void ClampSkyPosition()
    {
        Vector3 position = _mainCameraTransform.position;
        position.y = 0f;
        _transform.position = position;
    }

    private void ComputeAtmosphereLookupTexture()
    {
        if (!_atmosphereBRDFMaterial) { return; }
        _atmosphereBRDFMaterial.SetColor("_PolarisingColor", _skyColorPolariser.Evaluate(GameTime.Instance.NormalizedTime));
        Graphics.Blit(null, _atmosphereBRDFTexture, _atmosphereBRDFMaterial);
    }

    /// <summary>
    /// Elevation comes from asin of the combined latitude, day and hour-angle terms, and azimuth
    /// comes from atan2. Theta = π/2 − elevation is then the angle from straight up. The hour angle
    /// grows by 15 degrees per hour of MilitaryTime, plus correction terms from _date and
    /// longitude.
    /// </summary>
    private void CalculateSunAndMoonPosition()
    {
        float latitudeRadians = Mathf.Deg2Rad * _latitude;

        var sinLatitudeRadians = Mathf.Sin(latitudeRadians);
        var cosLatitudeRadians = Mathf.Cos(latitudeRadians);
        float longitudeRadians = Mathf.Deg2Rad * _longitude;
        var deltaRadians = 0.4093f * Mathf.Sin(0.017073873f * (_date - 81));//23.45
        var sinDeltaRadians = Mathf.Sin(deltaRadians);
        var cosDeltaRadians = Mathf.Cos(deltaRadians);
        // Longitude is truncated to whole 15-degree bands; for example, 37 degrees gives band 2
        // and a meridian of 30 degrees.
        float timeZone = (int)(_longitude / 15f);
        float standardMeridianRadians = Mathf.Deg2Rad * 15 * timeZone;
        float equationTime = GameTime.Instance.MilitaryTime + 0.17f * Mathf.Sin(0.03369f * (_date - 80)) - 0.129f * Mathf.Sin(0.017699113f * (_date - 8)) + 3.8197186f * (standardMeridianRadians - longitudeRadians);
        float hourAngleRadians =  Mathf.Deg2Rad * 15 * equationTime;
        var sinHourAngleRadians = Mathf.Sin(hourAngleRadians);
        var cosHourAngleRadians = Mathf.Cos(hourAngleRadians);
        var sinAltitudeRadians = sinLatitudeRadians * sinDeltaRadians - cosLatitudeRadians * cosDeltaRadians * cosHourAngleRadians;
        var altitudeRadians = Mathf.Asin(sinAltitudeRadians);
        var deltaCosHourAngleRadians = -cosDeltaRadians * sinHourAngleRadians;
        var deltaSinHourAngleRadians = cosLatitudeRadians * sinDeltaRadians - sinLatitudeRadians * cosDeltaRadians * cosHourAngleRadians;
        var azimuthRadians = Mathf.Atan2(deltaCosHourAngleRadians, deltaSinHourAngleRadians);
        var theta = 1.5707963f - altitudeRadians;
        var phi = azimuthRadians;

        _sunIlluminary.Transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta, phi);
        _sunIlluminary.Transform.LookAt(_transform.position);
        // Theta + π on the same azimuth puts the moon at the point opposite the sun through the
        // sky centre, so one body is always above the horizontal plane when the other is below it.
        _moonIlluminary.Transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta + Mathf.PI, phi);
        _moonIlluminary.Transform.LookAt(_transform.position);
        CalculateSunAndMoonColor(theta);
    }

    /// <summary>
    /// Converts theta back to an altitude: its sign picks day or night, and its absolute value
    /// drives the brightness fade.
    /// </summary>
    private void CalculateSunAndMoonColor(float theta)
    {
        _altitude = 1.5707963f - theta;
        float altitude = Mathf.Abs(_altitude);
        float alturaAmber = 0.017453292f;
        float alturaHorizonte = 0.20943952f;

        if (_altitude > 0) //Day Time
        {
            if (_sunshine != null)
            {
                _sunshine.SunLight = _sunIlluminary.Light;
                _sunshine.ScatterColor = _sunIlluminary.Light.color;
            }

            _sunIlluminary.Enable();
            _moonIlluminary.Disable();

            // Below alturaAmber the intensity rises linearly with altitude. At half of alturaAmber
            // the sun gets half its Intensity; at or above alturaAmber it gets the full value.
            float sunIntencity = Mathf.Lerp(0f, _sunIlluminary.Intensity, altitude / alturaAmber);
            _sunIlluminary.Light.intensity = (altitude < alturaAmber) ? sunIntencity : _sunIlluminary.Intensity;

            // _dayTime starts false, so the first daytime frame also raises SunsetEvent.
            if (!_dayTime)
            {
                _dayTime = true;
                OnSunsetEvent();
            }
        }
        else //Night Time
        {
            if (_sunshine != null)
            {
                _sunshine.SunLight = _moonIlluminary.Light;
                _sunshine.ScatterColor = _moonIlluminary.Light.color;
            }

            _moonIlluminary.Enable();
            _sunIlluminary.Disable();

            // The moon fades in the same way but over the wider alturaHorizonte range.
            float moonIntencity = Mathf.Lerp(0f, _moonIlluminary.Intensity, altitude / alturaHorizonte);
            _moonIlluminary.Light.intensity = (altitude < alturaHorizonte) ? moonIntencity : _moonIlluminary.Intensity;

            if (_dayTime)
            {
                _dayTime = false;
                OnSunsetEvent();
            }
        }

        float time = GameTime.Instance.NormalizedTime;
        Color sunColor = _sunIlluminary.Gradient.Evaluate(time);
        Color moonColor = _moonIlluminary.Gradient.Evaluate(time);
        Color groundColor = (Cameras.IsUnderwater) ? _ambientUnderwaterGroundColorGradient.Evaluate(time) : _ambientGroundColorGradient.Evaluate(time);
        // An active storm event can override the light and ground colours, and the ambient colour
        // blends toward the storm's sky colour by the event's fade value.
        if (AtmosphereStorm.Instance && AtmosphereStorm.Instance.CurrentWeatherEvent != null)
        {
            sunColor = AtmosphereStorm.Instance.CurrentWeatherEvent.GetSunColor(sunColor);
            moonColor = AtmosphereStorm.Instance.CurrentWeatherEvent.GetMoonColor(moonColor);
            _ambientLightColor = Color.Lerp(_ambientLightColor, AtmosphereStorm.Instance.CurrentWeatherEvent.GetAmbientSkyColor(), AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue());
            groundColor = AtmosphereStorm.Instance.CurrentWeatherEvent.GetAmbientGroundColor(groundColor);
        }
        _sunIlluminary.Light.color = sunColor;
        _moonIlluminary.Light.color = moonColor;

        if (Cameras.IsUnderwater)
        {
            // Underwater, only the active light is tinted and dimmed by depth. With
            // BelowVisibility 10 the offset is 15: a camera at y = -7.5 gives t = 0.5, y = 0 or
            // above gives t = 1, and -15 or below gives t = 0, which blacks out the light, ambient
            // and ground colours.
            var Illuminary = (_dayTime) ? _sunIlluminary : _moonIlluminary;
            var waterLevelOffset = TempOceanStuff.Instance.BelowVisibility * 1.5f;
            var t = Mathf.Clamp01((Cameras.Main.transform.position.y + waterLevelOffset) / waterLevelOffset);
            Illuminary.Light.color = Color.Lerp(Illuminary.Light.color * new Color(0.5f, 0.9f, 1f), Illuminary.Light.color, t);
            Illuminary.Light.intensity *= t;
            _ambientLightColor *= t;
            groundColor *= t;
        }

        RenderSettings.ambientLight = _ambientLightColor;
        // The equator colour sits 60% of the way from the ground colour toward the ambient sky
        // colour.
        RenderSettings.ambientEquatorColor = Color.Lerp(groundColor, _ambientLightColor, 0.6f);
        RenderSettings.ambientGroundColor = groundColor;
        // Shadow fade is 0 while the sun's world Y is at or below 50 and reaches 1 at Y = 100.
        Shader.SetGlobalFloat("_ShadowFade", Mathf.Clamp01((_sunIlluminary.Transform.position.y - 50) * 0.02f));
        Shader.SetGlobalColor("_WeatherSkyColor", _ambientLightColor.linear);
    }

    private void CalculateAmbientColor()
    {
        float time = GameTime.Instance.NormalizedTime;
        _ambientLightColor = _ambientSkyColorGradient.Evaluate(time);
    }

    /// <summary>
    /// Theta is measured from +Y, so theta 0 gives (0, radius, 0), and theta π/2 lies in the
    /// horizontal plane at angle phi from +X toward +Z.
    /// </summary>
    private Vector3 SphericalToCartesian(float radius, float theta, float phi)
    {
        var sinTheta = Mathf.Sin(theta);
        var cosTheta = Mathf.Cos(theta);
        var sinPhi = Mathf.Sin(phi);
        var cosPhi = Mathf.Cos(phi);
        Vector3 vector = Vector3.zero;
        vector.x = radius * sinTheta * cosPhi;
        vector.y = radius * cosTheta;
        vector.z = radius * sinTheta * sinPhi;
        return vector;
    }



    /// <summary>
    /// Writes only a marker field; this method stores no time or date.
    /// </summary>
    public JObject Save()
    {
        JObject data = new JObject();
        data.AddField("Legacy", "Legacy");
        return data;
    }

    /// <summary>
    /// Reads time and calendar only when a timeOfDay field exists; year, month, day and daysElapsed
    /// are then read without checks and passed to GameCalendar.
    /// </summary>
    public void Load(JObject data)
    {
        JObject timeOfDayData = data.GetField("timeOfDay");
        if (timeOfDayData)
        {
            GameTime.Instance.MilitaryTime = timeOfDayData.GetValue<float>();
            int year = data.GetField("year").GetValue<int>();
            int month = data.GetField("month").GetValue<int>();
            int day = data.GetField("day").GetValue<int>();
            int daysElapsed = data.GetField("daysElapsed").GetValue<int>();
            GameCalendar.Instance.SetFromAtmosphere(year, month, day, daysElapsed);
            Debug.Log("Atmo: " + GameTime.Now);
        }
    }
}
