/*
 * Drives a sky dome each frame. The dome follows the main camera on the ground plane, the keypad
 * moves a 0 to 24 hour clock, and sun and moon lights are placed on a sphere around the dome from
 * that hour. The light angle decides which of the two lights is on and how bright it is. Gradients
 * and an ambient lookup texture, sampled by the hour, set the light and ambient colors. Awake
 * prepares the textures and the dome's shared material, and Update pushes material values and sun
 * and moon data to global shader properties every frame.
 */
using UnityEngine;

namespace Prinelix.Testing
{
    public class Lighting : MonoBehaviour
    {
        public Light SunIlluminary { get { return _sunIlluminary; } }
        public Light MoonIlluminary { get { return _moonIlluminary; } }
        public float TimeOfDay { get { return _timeOfDay; } set { _timeOfDay = value; } }
        public Gradient AmbientGroundColorGradient { get { return _ambientGroundColorGradient; } set { _ambientGroundColorGradient = value; } }
        public Texture2D Transmittance { get { return _transmittance; } set { _transmittance = value; } }
        public Texture2D Inscatter { get { return _inscatter; } set { _inscatter = value; } }
        public Texture2D Irradiance { get { return _irradiance; } set { _irradiance = value; } }
        
        //--------------------------------------------------------
        private void Awake()
        {
            _transform = GetComponent<Transform>();
            _mainCameraTransform = Camera.main.GetComponent<Transform>();
            // The lights orbit at slightly less than the dome's x scale, so that scale must be set
            // before Awake runs.
            _sunOrbitRadius = _transform.localScale.x * 0.999f;
            
            // Must run before InitializeMaterial, which binds the _inscatterEncoded volume built
            // here to the material.
            ConvertLookUpTable(_inscatter);
            InitializeShaders();

            _sunIlluminary.shadowStrength = 0.98f;
            _moonIlluminary.shadowStrength = 0.98f;

            RenderSettings.ambientIntensity = 1f;
            // The reflection probe is switched on only for Direct3D 11 devices.
            // CalculateSunAndMoonColor checks activeSelf, so on other devices the probe's
            // background is never updated.
            if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 11"))
            {
                _environmentReflectionProbe.gameObject.SetActive(true);
            }

            // sharedMaterial means the values set each frame reach every renderer that uses this
            // material, not a per-object copy.
            _skydomeMaterial = GetComponent<Renderer>().sharedMaterial;
            InitializeMaterial(_skydomeMaterial);
        }

        //--------------------------------------------------------
        private void ConvertLookUpTable(Texture2D texture)
        {
            if(texture)
            {
                // Accepts a 2D strip whose height equals the whole square root of its width, for
                // example 256×16. The volume is then 16 × height × 16.
                if(texture.height == Mathf.FloorToInt(Mathf.Sqrt(texture.width)))
                {
                    int r = 16;
                    int g = texture.height;
                    int b = 16;

                    Color[] colors = texture.GetPixels();
                    Color[] outputColors = new Color[colors.Length];

                    for(int y=0; y<g; y++)
                    {
                        for(int z=0; z<b; z++)
                        {
                            for(int x=0; x<r; x++)
                            {
                                // Source slice z sits in columns z*16 to z*16+15 of each row. The
                                // output is ordered x, then y, then z, as Texture3D.SetPixels
                                // expects. With x=3, y=2, z=5 and height 16, source index
                                // 3+2*256+5*16=595 (row 2, column 83) goes to output index
                                // 3+2*16+5*256=1315.
                                outputColors[x + y * r + z * r * g] = colors[x + y * r * b + z * r];
                            }
                        }
                    }

                    if (_inscatterEncoded)
                    {
                        // The old volume is destroyed before the new one replaces it, so a repeat
                        // call does not leave the previous texture alive.
                        DestroyImmediate(_inscatterEncoded);
                    }

                    _inscatterEncoded = new Texture3D(r, g, b, TextureFormat.ARGB32, false);
                    _inscatterEncoded.wrapMode = TextureWrapMode.Clamp;
                    _inscatterEncoded.filterMode = FilterMode.Bilinear;
                    _inscatterEncoded.SetPixels(outputColors);
                    _inscatterEncoded.Apply();
                }
                else
                {
                    Debug.LogWarning("Atmosphere::ConvertLookUpTable(): The given 2D texture " + texture.name + " cannot be used as a 3D LUT.");
                }
            }
            else
            {
                Debug.LogError("Atmosphere::ConvertLookUpTable(): Couldn't load 3D LUT texture. Texture3D will be disabled.");
            }
        }

        //--------------------------------------------------------
        private void InitializeShaders()
        {
            Shader.SetGlobalFloat("_SkyFade", 0f);
            Shader.SetGlobalFloat("_StormFade", 0f);
        }

        //--------------------------------------------------------
        public void InitializeMaterial(Material material)
        {
            // Called from Awake and again every Update; the guard skips a missing material.
            if (!material) return;

            material.SetTexture("_Transmittance", _transmittance);
            material.SetTexture("_Inscatter", _inscatterEncoded);
            material.SetTexture("_Irradiance", _irradiance);

            material.SetFloat("_MieG", 0.8f);
            material.SetFloat("Rg", 6360000.0f);
            material.SetFloat("Rt", 6420000.0f);
            material.SetFloat("Rl", 6421000.0f);

            material.SetFloat("RES_R", 16.0f);
            material.SetFloat("RES_MU", 16.0f);
            material.SetFloat("RES_MU_S", 16.0f);
            material.SetFloat("RES_NU", 1f);
        }

        //--------------------------------------------------------
        private void Update()
        {
            // Order matters. The dome moves under the camera first, so the lights are placed
            // around its new position. CalculateAmbientColor runs before the sun and moon step,
            // which copies _ambientLightColor into RenderSettings.
            ClampSkyPosition();
            AdvanceTimeOfDay();
            CalculateAmbientColor();
            CalculateSunAndMoonPosition();
            InitializeMaterial(_skydomeMaterial);

            Shader.SetGlobalColor("_SunColor", _sunIlluminary.color.linear);
            Shader.SetGlobalFloat("_SunIntensity", _sunIlluminary.intensity);
            Shader.SetGlobalVector("_SunPosition", _sunIlluminary.transform.position);
            // Each light looks at the dome center, so its negated forward vector points from the
            // center toward the light.
            Shader.SetGlobalVector("_SunDirection", _sunIlluminary.transform.forward * -1f);
            Shader.SetGlobalVector("_MoonDirection", _moonIlluminary.transform.forward * -1f);
        }

        //--------------------------------------------------------
        private void AdvanceTimeOfDay()
        {
            // Holding keypad plus or minus moves the clock one hour per real second. Going past 24
            // wraps to 0 (23.99 + 0.02 gives 0), and going below 0 wraps to 24, which keeps
            // _timeOfDay within 0 to 24.
            if (Input.GetKey(KeyCode.KeypadPlus))
            {
                _timeOfDay += Time.deltaTime;
                if (_timeOfDay > 24f)
                {
                    _timeOfDay = 0f;
                }
            }
            else if (Input.GetKey(KeyCode.KeypadMinus))
            {
                _timeOfDay -= Time.deltaTime;
                if (_timeOfDay < 0f)
                {
                    _timeOfDay = 24f;
                }
            }
        }

        //--------------------------------------------------------
        private void ClampSkyPosition()
        {
            Vector3 position = _mainCameraTransform.position;
            // Only the horizontal position follows the camera; the dome stays at y = 0.
            position.y = 0;
            _transform.position = position;
        }

        //--------------------------------------------------------
        private void CalculateSunAndMoonPosition()
        {
            // Multiplying by pi/180 turns the degree fields into radians.
            float lat = 0.01745329251f * _latitude;
            float sinLat = Mathf.Sin(lat);
            float cosLat = Mathf.Cos(lat);

            float lon = 0.01745329251f * _longitude;

            float dec = 0.4093f * Mathf.Sin(0.01707387325f * (_date - 81f));
            float sinDec = Mathf.Sin(dec);
            float cosDec = Mathf.Cos(dec);

            // Longitude divided by 15 and truncated toward zero (20 gives 1), then scaled by
            // pi/12. With longitude 0 the last term of hr is zero.
            float timeOffset = (int)(_longitude / 15f);
            float localMeridian = 0.2617994f * timeOffset;
            float hr = _timeOfDay + 0.17f * Mathf.Sin(0.03369f * (_date - 80f)) - 0.129f * Mathf.Sin(0.017699113f * (_date - 8f)) + 3.8197186f * (localMeridian - lon);
            // hr is in hours, and pi/12 radians per hour maps 24 hours to one full turn.
            float h = 0.2617994f * hr;
            float sinH = Mathf.Sin(h);
            float cosH = Mathf.Cos(h);

            // cosPsi is the sine of the psi derived from it, and a light's height above the dome
            // center is radius times this value. With latitude 0 it reduces to -cosDec*cosH. Near
            // hour 0, cosH is about 1, the value is negative and the sun sits below the center.
            // Near hour 12 it turns positive.
            float cosPsi = sinLat * sinDec - cosLat * cosDec * cosH;
            float psi = Mathf.Asin(cosPsi);

            float y = -cosDec * sinH;
            float x = cosLat * sinDec - sinLat * cosDec * cosH;
            float gamma = Mathf.Atan2(y, x);

            // theta is measured from the dome's up axis, to match SphericalToCartesian, where y =
            // radius*cos(theta).
            float theta = Mathf.PI / 2f - psi;
            float phi = gamma;

            _sunIlluminary.transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta, phi);
            _sunIlluminary.transform.LookAt(_transform.position);

            // Adding pi to theta negates every coordinate, so the moon always sits exactly
            // opposite the sun through the dome center.
            _moonIlluminary.transform.position = _transform.position + _transform.rotation * SphericalToCartesian(_sunOrbitRadius, theta + Mathf.PI, phi);
            _moonIlluminary.transform.LookAt(_transform.position);

            CalculateSunAndMoonColor(theta);
        }

        //--------------------------------------------------------
        private void CalculateSunAndMoonColor(float theta)
        {
            // _altitude equals psi, the angle of the sun above the dome's horizontal plane.
            _altitude = Mathf.PI / 2 - theta;

            float absAltitude = Mathf.Abs(_altitude);
            // These are pi/180 and pi/15 radians, one and twelve degrees. The sun fades in over
            // its first degree above the plane, and the moon over its first twelve degrees below
            // it.
            float lowerBoundary = 0.01745329251f;
            float upperBoundary = 0.2094395102f;

            if (_altitude > 0)
            {
                _moonIlluminary.enabled = false;
                _sunIlluminary.enabled = true;

                // Intensity rises linearly with the angle, so half a degree of altitude gives half
                // of _sunLightIntensity. At or beyond the boundary the full value is used.
                float sunIntensity = Mathf.Lerp(0f, _sunLightIntensity, absAltitude / lowerBoundary);
                _sunIlluminary.intensity = absAltitude < lowerBoundary ? sunIntensity : _sunLightIntensity;
            }
            else
            {
                _moonIlluminary.enabled = true;
                _sunIlluminary.enabled = false;

                float moonIntensity = Mathf.Lerp(0f, _moonLightIntensity, absAltitude / upperBoundary);
                _moonIlluminary.intensity = absAltitude < upperBoundary ? moonIntensity : _moonLightIntensity;
            }

            // Maps the clock onto the 0 to 1 range the gradients expect; 18 hours gives 0.75.
            float t = 1f / 24f * _timeOfDay;

            Color preRenderSunColor = _sunLightColorGradient.Evaluate(t);
            Color preRenderMoonColor = _moonLightColorGradient.Evaluate(t);
            _sunIlluminary.color = preRenderSunColor;
            _moonIlluminary.color = preRenderMoonColor;

            Color preRenderAmbientColor = _ambientGroundColorGradient.Evaluate(t);

            RenderSettings.ambientLight = _ambientLightColor;
            // The equator color sits 60 percent of the way from the gradient's ground color toward
            // the lookup-table ambient color.
            RenderSettings.ambientEquatorColor = Color.Lerp(preRenderAmbientColor, _ambientLightColor, 0.6f);
            RenderSettings.ambientGroundColor = preRenderAmbientColor;

            if (_environmentReflectionProbe.gameObject.activeSelf)
            {
                _environmentReflectionProbe.backgroundColor = preRenderAmbientColor;
            }
        }

        //--------------------------------------------------------
        private void CalculateAmbientColor()
        {
            // The integer hour picks a column in row 0 of _ambientLUT, and the next column is
            // blended in by the fractional part. For 13.25, columns 13 and 14 are blended with a
            // quarter of the weight on 14.
            int timeOfDayIndex = ((int)_timeOfDay);
            int nextTimeOfDayIndex = timeOfDayIndex + 1;
            float ratio = _timeOfDay - (int)_timeOfDay;

            Color timeOfDayColor = _ambientLUT.GetPixel(timeOfDayIndex, 0);
            Color nextTimeOfDayColor = _ambientLUT.GetPixel(nextTimeOfDayIndex, 0);

            _ambientLightColor = Color.Lerp(timeOfDayColor, nextTimeOfDayColor, ratio);
        }

        //--------------------------------------------------------
        private Vector3 SphericalToCartesian(float radius, float theta, float phi)
        {
            float sinTheta = Mathf.Sin(theta);
            float cosTheta = Mathf.Cos(theta);

            float sinPhi = Mathf.Sin(phi);
            float cosPhi = Mathf.Cos(phi);

            Vector3 position = Vector3.zero;
            // Spherical coordinates with y as the polar axis. Theta 0 points straight up, and
            // theta pi/2 lies in the horizontal plane, where phi turns from +x toward +z.
            position.x = radius * sinTheta * cosPhi;
            position.y = radius * cosTheta;
            position.z = radius * sinTheta * sinPhi;
            return position;
        }
        //--------------------------------------------------------
        [HideInInspector]
        [SerializeField]
        private float _timeOfDay = 12f;
        /// <summary>
        /// These three fields are private and not serialized, so CalculateSunAndMoonPosition always
        /// reads 0, 0 and 180 unless these initializers are changed.
        /// </summary>
        private float _latitude = 0f;
        private float _longitude = 0f;
        private float _date = 180f;
        [SerializeField]
        private Light _sunIlluminary = default(Light);
        [SerializeField]
        private Light _moonIlluminary = default(Light);
        [SerializeField]
        private float _sunLightIntensity = 0f;
        [SerializeField]
        private float _moonLightIntensity = 0f;
        [SerializeField]
        private Gradient _sunLightColorGradient = default(Gradient);
        [SerializeField]
        private Gradient _moonLightColorGradient = default(Gradient);
        /// <summary>
        /// Set once in Awake from the dome's scale.
        /// </summary>
        private float _sunOrbitRadius = 0f;
        private float _altitude = 0f;
        [SerializeField]
        private Gradient _ambientGroundColorGradient = default(Gradient);
        [SerializeField]
        private ReflectionProbe _environmentReflectionProbe = default(ReflectionProbe);
        private Material _skydomeMaterial = default(Material);
        [SerializeField]
        private Texture2D _transmittance = default(Texture2D);
        [SerializeField]
        private Texture2D _inscatter = default(Texture2D);
        /// <summary>
        /// Built from _inscatter in ConvertLookUpTable. It stays null when that texture is missing
        /// or has the wrong shape.
        /// </summary>
        private Texture3D _inscatterEncoded = default(Texture3D);
        [SerializeField]
        private Texture2D _irradiance = default(Texture2D);
        [SerializeField]
        private Texture2D _ambientLUT = default(Texture2D);
        private Color _ambientLightColor = default(Color);
        private Transform _transform = default(Transform);
        private Transform _mainCameraTransform = default(Transform);
    }
}
