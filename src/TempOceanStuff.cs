/*
 * Drives the ocean's look every frame from time of day, sun altitude and weather. It samples
 * visibility curves, blends morning and midday colour pairs, sets foam and absorption on the Ceto
 * ocean, and pushes the results and fixed wave parameters to global shader properties. Start
 * applies the water quality option to the Ceto grid and spectrum, and each OptionsAppliedEvent
 * applies it again. Update calls SetColors before it writes the colour globals, because those
 * globals read the fields SetColors has just filled.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Events;

public class TempOceanStuff : Singleton<TempOceanStuff>
{
	[SerializeField] private GameObject _causticsProjector;

	/// <summary>
	/// Both values are recomputed in every Update, and only the below-water value is exposed to
	/// other code.
	/// </summary>
	private float _aboveVisibility;
	private float _belowVisibility;
	[SerializeField] private AnimationCurve _aboveVisibilityCurve;
	[SerializeField] private AnimationCurve _belowVisibilityCurve;

	/// <summary>
	/// SetColors rewrites these every frame, so a value written through a Current setter lasts only
	/// until the next Update.
	/// </summary>
	private Color _currentWaterColor;
	private Color _currentUnderwaterColor;
	private Color _currentScatterColor;
	private Color _currentUnderwaterInscatterColor;

	/// <summary>
	/// SetColors blends each morning/midday pair. The water and underwater pairs use the curved
	/// altitude, and the scatter and inscatter pairs use the raw altitude.
	/// </summary>
	[SerializeField] private Color _morningWaterColor;
	[SerializeField] private Color _middayWaterColor;
	
	[SerializeField] private Color _morningUnderwaterColor;
	[SerializeField] private Color _middayUnderwaterColor;

	[SerializeField] private Color _morningScatterColor;
	[SerializeField] private Color _middayScatterColor;

	[SerializeField] private Color _morningUnderwaterInscatterColor;
	[SerializeField] private Color _middayUnderwaterInscatterColor;
	
	public float BelowVisibility { get { return _belowVisibility; } }

	// getters&setters
	public Color CurrentWaterColor { get { return _currentWaterColor; } set { _currentWaterColor = value; } }
	public Color CurrentUnderwaterColor { get { return _currentUnderwaterColor; } set { _currentUnderwaterColor = value; } }
	public Color CurrentScatterColor { get { return _currentScatterColor; } set { _currentScatterColor = value; } }
	public Color CurrentUnderwaterInscatterColor { get { return _currentUnderwaterInscatterColor; } set { _currentUnderwaterInscatterColor = value; } }

	public Color MorningWaterColor { get { return _morningWaterColor; } }
	public Color MiddayWaterColor { get { return _middayWaterColor; } }

	public Color MorningUnderwaterColor { get { return _morningUnderwaterColor; } }
	public Color MiddayUnderwaterColor { get { return _middayUnderwaterColor; } }

	public Color MorningScatterColor { get { return _morningScatterColor; } }
	public Color MiddayScatterColor { get { return _middayScatterColor; } }
	
	public Color MorningUnderwaterInscatterColor { get { return _morningUnderwaterInscatterColor; } }
	public Color MiddayUnderwaterInscatterColor { get { return _middayUnderwaterInscatterColor; } }

	private Ceto.UnderWater _underwater;
	private Ceto.WaveSpectrum _waveSpectrum;
	/// <summary>
	/// Each is cast from the ocean and cached. If the ocean's object is not of this Ceto type, the
	/// cast gives null and the lookup repeats on every access.
	/// </summary>
	public Ceto.UnderWater Underwater { get { if (!_underwater) _underwater = Ceto.Ocean.Instance.UnderWater as Ceto.UnderWater; return _underwater; } }
	public Ceto.WaveSpectrum WaveSpectrum { get { if (!_waveSpectrum) _waveSpectrum = Ceto.Ocean.Instance.Spectrum as Ceto.WaveSpectrum; return _waveSpectrum; } }

	void Start ()
	{
		LoadOptions();
		EventManager.AddListener<OptionsAppliedEvent>(OnOptionsApplied);
	}

	void OnOptionsApplied(OptionsAppliedEvent e)
	{
		LoadOptions();
	}

	/// <summary>
	/// Sets grid resolution, Fourier size and disabled spectrum features from the water quality
	/// option. ULTRA and HIGH differ only in grid resolution, LOW and LAPTOP disable foam, and only
	/// LAPTOP disables displacements and read-back. A quality value not listed leaves the current
	/// settings as they are.
	/// </summary>
	public void LoadOptions()
	{
		Ceto.WaveSpectrum projectedSpectrum = Ceto.Ocean.Instance.Spectrum as Ceto.WaveSpectrum;
		Ceto.ProjectedGrid projGrid = Ceto.Ocean.Instance.Grid as Ceto.ProjectedGrid;
		
		switch(Options.GraphicsSettings.WaterQuality)
		{
		case Quality_LAPTOP_ULTRA.ULTRA:
			projGrid.resolution = Ceto.MESH_RESOLUTION.HIGH;
			projectedSpectrum.fourierSize = Ceto.FOURIER_SIZE.MEDIUM_64_CPU;
			projectedSpectrum.disableDisplacements = false;
			projectedSpectrum.disableReadBack = false;
			projectedSpectrum.disableFoam = false;
			break;
		case Quality_LAPTOP_ULTRA.HIGH:
			projGrid.resolution = Ceto.MESH_RESOLUTION.MEDIUM;
			projectedSpectrum.fourierSize = Ceto.FOURIER_SIZE.MEDIUM_64_CPU;
			projectedSpectrum.disableDisplacements = false;
			projectedSpectrum.disableReadBack = false;
			projectedSpectrum.disableFoam = false;
			break;
		case Quality_LAPTOP_ULTRA.MEDIUM:
			projGrid.resolution = Ceto.MESH_RESOLUTION.MEDIUM;
			projectedSpectrum.fourierSize = Ceto.FOURIER_SIZE.LOW_32_CPU;
			projectedSpectrum.disableDisplacements = false;
			projectedSpectrum.disableReadBack = false;
			projectedSpectrum.disableFoam = false;
			break;
		case Quality_LAPTOP_ULTRA.LOW:
			projGrid.resolution = Ceto.MESH_RESOLUTION.LOW;
			projectedSpectrum.fourierSize = Ceto.FOURIER_SIZE.LOW_32_CPU;
			projectedSpectrum.disableDisplacements = false;
			projectedSpectrum.disableReadBack = false;
			projectedSpectrum.disableFoam = true;
			break;
		case Quality_LAPTOP_ULTRA.LAPTOP:
			projGrid.resolution = Ceto.MESH_RESOLUTION.LOW;
			projectedSpectrum.fourierSize = Ceto.FOURIER_SIZE.LOW_32_CPU;
			projectedSpectrum.disableDisplacements = true;
			projectedSpectrum.disableReadBack = true;
			projectedSpectrum.disableFoam = true;
			break;
		}
	}

	void Update ()
	{
		_aboveVisibility = _aboveVisibilityCurve.Evaluate(Singleton<GameTime>.Instance.NormalizedTime);
		_belowVisibility = _belowVisibilityCurve.Evaluate(Singleton<GameTime>.Instance.NormalizedTime);

		// During a weather event both visibilities are cut by up to half. For example, a fade of
		// 0.6 scales a visibility of 1.0 to 1 - 0.5 * 0.6 = 0.7.
		if (AtmosphereStorm.Instance.CurrentWeatherEvent)
		{
			_aboveVisibility *= (1f - (0.5f * AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue()));
			_belowVisibility *= (1f - (0.5f * AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue()));
		}

		// The ocean's sun is reassigned every frame, so it follows any change of the current
		// illuminary.
		Ceto.Ocean.Instance.m_sun = Atmosphere.Instance.CurrentIlluminary.Light.gameObject;

		SetColors(Atmosphere.Instance.Altitude);

		Shader.SetGlobalFloat("_WaterHeight", Ceto.Ocean.Instance.level);

		// The .linear conversions here and below hand shaders linear-space colours rather than
		// gamma-space ones.
		Shader.SetGlobalVector("Ceto_AbsTint", Atmosphere.Instance.CurrentIlluminary.Light.color.linear);

		Shader.SetGlobalFloat("_AboveVisibility", _aboveVisibility);
		Shader.SetGlobalFloat("_BelowVisibility", _belowVisibility);

		Shader.SetGlobalColor("_Prinelix_OceanColor", _currentWaterColor.linear);
		Shader.SetGlobalColor("_Prinelix_OceanScatterColor", _currentScatterColor.linear);
		Shader.SetGlobalColor("_Prinelix_UnderwaterColor", _currentUnderwaterColor.linear);
		Shader.SetGlobalColor("_Prinelix_UnderwaterInscatterColor", _currentUnderwaterInscatterColor.linear);



		// The timer runs at twice game time. The wave, direction, speed and bend globals are fixed
		// values, re-sent every frame.
		Shader.SetGlobalFloat("_Timer", Time.time * 2f);
		Shader.SetGlobalVector("_BigWaves", new Vector2(0.3f, 0.3f));
		Shader.SetGlobalVector("_MedWaves", new Vector2(0.3f, 0.15f));
		Shader.SetGlobalVector("_SmlWaves", new Vector2(0.15f, 0.1f));
		Shader.SetGlobalVector ("_Direction", new Vector2(0.5f, 0f) * -1f);
		Shader.SetGlobalFloat ("_Speed", -0.2f);
		Shader.SetGlobalFloat ("_Bend", 0.1f);

		// The inverse of projection times view maps clip-space positions back to world space, so
		// shaders can rebuild world positions.
		Matrix4x4 viewProjectInverse = (Camera.main.projectionMatrix * Camera.main.worldToCameraMatrix).inverse;

		Shader.SetGlobalMatrix("_ViewProjectInverse", viewProjectInverse);
	}

	/// <summary>
	/// Altitude is clamped at zero below and then scaled by one minus the weather fade. A full
	/// storm therefore pulls every blend back to the morning values, whatever the sun's height.
	/// </summary>
	public void SetColors(float altitude)
	{
		float weatherFade = 1;

		if (AtmosphereStorm.Instance && AtmosphereStorm.Instance.CurrentWeatherEvent)
		{
			weatherFade = 1f - AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue();
		}

		float altitude01 = Mathf.Max(0f, altitude) * weatherFade;
		// The 0.6 power lifts low values: an altitude of 0.25 gives about 0.44. Water colour,
		// underwater colour and foam therefore approach midday sooner than the scatter colours do.
		float altitude01Adjusted = Mathf.Pow(altitude01, 0.6f);

		_currentWaterColor = Color.Lerp(_morningWaterColor, _middayWaterColor, altitude01Adjusted);
		
		_currentUnderwaterColor = Color.Lerp(_morningUnderwaterColor, _middayUnderwaterColor, altitude01Adjusted);
		
		// With the sun light disabled, both scatter colours are black. During a weather event they
		// are pulled further toward black by the fade value, on top of the fade already folded
		// into altitude01.
		_currentScatterColor = Atmosphere.Instance.SunIlluminary.Light.enabled ? Color.Lerp(_morningScatterColor, _middayScatterColor, altitude01) : Color.black;
		_currentScatterColor = AtmosphereStorm.Instance.CurrentWeatherEvent ? Color.Lerp(_currentScatterColor, Color.black, AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue()) : _currentScatterColor;
		_currentUnderwaterInscatterColor = Atmosphere.Instance.SunIlluminary.Light.enabled ? Color.Lerp(_morningUnderwaterInscatterColor, _middayUnderwaterInscatterColor, altitude01) : Color.black;
		_currentUnderwaterInscatterColor = AtmosphereStorm.Instance.CurrentWeatherEvent ? Color.Lerp(_currentUnderwaterInscatterColor, Color.black, AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue()) : _currentUnderwaterInscatterColor;


		// Foam runs from 0.02 at zero altitude to 2 at altitude 1 or above, because Mathf.Lerp
		// clamps its weight.
		Ceto.Ocean.Instance.foamIntensity = Mathf.Lerp(0.02f, 2f, altitude01Adjusted);

		// The modifier is read, edited and assigned back. Its scale changes only during a weather
		// event, going from 6 with no fade to 1 at full fade; otherwise it keeps whatever value it
		// already has.
		Ceto.UnderWater.AbsorptionModifier absorption = Underwater.aboveAbsorptionModifier;
		if (AtmosphereStorm.Instance.CurrentWeatherEvent)
		{
			absorption.scale = Mathf.Lerp(6f, 1f, AtmosphereStorm.Instance.CurrentWeatherEvent.GetNormalizedFadeValue());
		}
		Underwater.aboveAbsorptionModifier = absorption;

		// _SunFade is the weather-scaled altitude, clamped to 0..1.
		Shader.SetGlobalFloat("_SunFade", Mathf.Clamp01(altitude01));
	}

	public void SetCaustics(bool caustics)
	{
		_causticsProjector.SetActive(caustics);
	}
}
