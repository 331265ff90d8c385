using Prinelix;
using Ceto;
using UnityEngine;

/// <summary>
/// Drives one storm over game minutes: a build phase, a hold phase (the duration) and a dissipate
/// phase, fading fog, audio, particles, light colours and global shader values in and out.
/// </summary>
public class WeatherEvent : MonoBehaviour
{
	#region Fields
	private float _startTime;
	
	[SerializeField,HideInInspector]
	private int _percentage;
	
	[HideInInspector,SerializeField]
	private float _buildTime;
	
	[HideInInspector,SerializeField]
	private float _duration;
	
	[HideInInspector,SerializeField]
	private float _dissipateTime;
	
	[SerializeField,HideInInspector]
	private float _temperature;
	
	[SerializeField,HideInInspector]
	private float _humidity;
	
	/// <summary>
	/// Normalized progress values in 0..1; the build value rises during build and the dissipate
	/// value falls from 1 to 0 while fading out.
	/// </summary>
	private float _normalizedElapsed;
	private float _normalizedBuildTime;
	private float _normalizedDissipateTime;
	/// <summary>
	/// Per-second rates derived from build and dissipate times; the Update methods step values by
	/// rate times Time.deltaTime each frame.
	/// </summary>
	private float _normalizedBuildRate;
	private float _normalizedDissipateRate;
	/// <summary>
	/// True while building or holding and false while dissipating; it picks the direction every
	/// Update method moves its values in.
	/// </summary>
	private bool _fading;
	private bool _isActive;
	
	[HideInInspector,SerializeField]
	private BravaNiaAtmosphericSphericalFogVolume _fog;
	
	[HideInInspector,SerializeField]
	private float _fogVisibility;
	
	[HideInInspector,SerializeField]
	private float _fogHeight = 80f;
	
	private float _fogHeightRate;
	private float _fogVisibilityRate;
	
	[SerializeField,HideInInspector]
	private bool _affectSpecular;
	
	[SerializeField]
	private Particles[] _particles;
	
	[SerializeField]
	private Audio[] _audio;
	
	[SerializeField]
	private AudioLowPassFilter[] _audioEffects;
	
	[SerializeField,HideInInspector]
	private bool _affectIlluminaries;
	
	[SerializeField,HideInInspector]
	private Gradient _sunColorGradient;
	
	private Color _sunColor;
	
	[SerializeField,HideInInspector]
	private Gradient _moonColorGradient;
	
	private Color _moonColor;
	
	[SerializeField,HideInInspector]
	private Gradient _ambientSkyColorGradient;
	
	private Color _ambientSkyColor;
	
	[SerializeField,HideInInspector]
	private Gradient _ambientGroundColorGradient;
	
	private Color _ambientGroundColor;
	
	[SerializeField,HideInInspector,Range(0f,1f)]
	private float _affectSkyPercent;
	
	[SerializeField,HideInInspector,Range(0f,1f)]
	private float _affectFogPercent;
	
	[SerializeField,HideInInspector]
	private bool _inscattering;
	
	#endregion
	
	#region Public Members
	
	#region Properties
	public float StartTime
	{
		get { return _startTime; }
		set { _startTime = value; }
	}
	public int Percentage
	{
		get { return _percentage; }
	}
	public float BuildTime
	{
		get { return _buildTime; }
	}
	public float Duration
	{
		get { return _duration; }
	}
	public float DissipateTime
	{
		get { return _dissipateTime; }
	}
	public float Temperature
	{
		get { return _temperature; }
	}
	public float TemperatureC
	{
		// Fahrenheit to Celsius, (F - 32) * 5/9; for example 95 F gives about 35 C.
		get { return ((_temperature - 32f) * 0.555555f); }
	}
	public float Humidity
	{
		get { return _humidity; }
	}
	
	public bool IsActive
	{
		get { return _isActive; }
	}
	public BravaNiaAtmosphericSphericalFogVolume Fog
	{
		get { return _fog; }
	}
	public float FogVisibility
	{
		get { return _fogVisibility; }
	}
	public float FogHeight
	{
		get { return _fogHeight; }
		set { _fogHeight = value; }
	}
	public bool AffectSpecular
	{
		get { return _affectSpecular; }
	}
	
	public bool AffectIlluminaries
	{
		get { return _affectIlluminaries; }
	}
	public float AffectSkyPercent
	{
		get { return _affectSkyPercent; }
	}
	public float AffectFogPercent
	{
		get { return _affectFogPercent; }
	}
	public bool Inscattering
	{
		get { return _inscattering; }
	}
	#endregion
	
	#region Public Events
	public event Prinelix.WeatherEventHandler Started;
	protected virtual void OnStarted(WeatherEvent weather)
	{
		Prinelix.WeatherEventHandler handle = Started;
		if(handle != null) handle(weather);
	}
	
	public event Prinelix.EmptyEventHandler Stopped;
	protected virtual void OnStopped()
	{
		Prinelix.EmptyEventHandler handle = Stopped;
		if(handle != null) handle();
	}
	
	#endregion
	
	#region Public Methods
	
	[System.Serializable]
	public class Particles
	{
		[SerializeField]
		private ParticleSystem _particleSystem;
		
		private float _originalEmission;
		private float _emissionRate;
		private bool _initialized;
		
		public ParticleSystem ParticleSystem
		{
			get { return _particleSystem; }
		}
		public float OriginalEmission
		{
			get { return _originalEmission; }
			set { _originalEmission = value; }
		}
		public float EmissionRate
		{
			get { return _emissionRate; }
			set { _emissionRate = value; }
		}
		public bool Initialized
		{
			get { return _initialized; }
			set { _initialized = value; }
		}
	}
	
	[System.Serializable]
	public class Audio
	{
		[SerializeField]
		private AudioSource _audioSource;
		
		private float _originalVolume;
		private float _volumeRate;
		private bool _initialized;
		
		public AudioSource AudioSource
		{
			get { return _audioSource; }
		}
		public float OriginalVolume
		{
			get { return _originalVolume; }
			set { _originalVolume = value; }
		}
		public float VolumeRate
		{
			get { return _volumeRate; }
			set { _volumeRate = value; }
		}
		public bool Initialized
		{
			get { return _initialized; }
			set { _initialized = value; }
		}
	}
	
	/// <summary>
	/// Invokes the start event.
	/// </summary>
	private void Start()
	{
		// Only subscribes when there are filters to toggle; OnDestroy repeats the same test so
		// subscribe and unsubscribe stay paired.
		if(_audioEffects.Length > 0)
			if(Cameras.Instance)
			Cameras.Instance.ToggleUnderwater += ToggleAudio;
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		if(_audioEffects.Length > 0)
			if(Cameras.Instance)
			Cameras.Instance.ToggleUnderwater -= ToggleAudio;
		
		// Clears outside handlers so they do not hold this object alive after destruction.
		Started	= null;
		Stopped	= null;
	}
	
	/// <summary>
	/// Toggles the audio.
	/// </summary>
	/// <param name='underwater'>
	/// If set to <c>true</c> underwater.
	/// </param>
	private void ToggleAudio(bool underwater)
	{
		for(int i = 0; i < _audioEffects.Length; i++)
		{
			_audioEffects[i].enabled = underwater;
		}
	}
	
	/// <summary>
	/// Starts the weather event.
	/// </summary>
	public void StartEvent()
	{
		// The object deactivates itself once dissipation ends, so it has to be reactivated before
		// a coroutine can run on it.
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		StopAllCoroutines();
		StartCoroutine(StartEvent_Sequence());
	}
	
	/// <summary>
	/// Stops the weather event.
	/// </summary>
	public void StopEvent()
	{
		// Ends a running start sequence so the two sequences never move the same values at once.
		StopAllCoroutines();
		CancelInvoke("DelayedStart");
		StartCoroutine(StopEvent_Sequence());
	}
	
	/// <summary>
	/// Starts events sequence.
	/// </summary>
	/// <returns></returns>
	private System.Collections.IEnumerator StartEvent_Sequence()
	{
		// Started fires and IsActive turns true only after the build time, measured in game
		// minutes, not when the fade begins.
		Invoke("DelayedStart", _buildTime * GameTime.OneGameMinute);
		
		InitializeEvent();
		
		System.DateTime startedTime	= GameTime.Now;
		float elapsedMinutes = 0f;
		
		// We need to process this for the build time first
		while(elapsedMinutes < (_buildTime + _duration))
		{
			// Elapsed time is read from game time, so the whole sequence follows game-clock speed
			// instead of real seconds.
			elapsedMinutes = GameTime.GetMinutesSince(startedTime);
			
			_normalizedElapsed = Mathf.Clamp01(elapsedMinutes / (_buildTime + _duration));
			// A build time of zero makes this division give infinity or NaN, and GetBuildRatio
			// divides by the same value.
			_normalizedBuildTime = Mathf.Clamp01(elapsedMinutes / _buildTime);
			
			// If within build time
			if(elapsedMinutes < _buildTime)
			{
				// Update Reflection Probe
				Atmosphere.Instance.UpdateEnvironmentReflectionProbe();
			}
			
			UpdateFog();
			UpdateAudio();
			UpdateColors();
			UpdateParticles();
			UpdateIlluminaries();
			
			// Shader fades scale with build progress; with a sky percent of 0.5 the full build
			// gives _SkyFade 0.5.
			Shader.SetGlobalFloat("_SkyFade", _normalizedBuildTime * _affectSkyPercent);
			
			Shader.SetGlobalFloat("_StormFade", _normalizedBuildTime * _affectFogPercent);
			
			yield return null;
		}
		
		// Invoke the stop event.
		StopEvent();
	}
	/// <summary>
	/// Called upon start.
	/// </summary>
	private void DelayedStart()
	{
		_isActive = true;
		OnStarted(this);
	}
	
	/// <summary>
	/// Stops event sequence.
	/// </summary>
	/// <returns></returns>
	private System.Collections.IEnumerator StopEvent_Sequence()
	{
		// Stopped fires before the rates are recomputed; handlers still see the event values from
		// before dissipation.
		OnStopped();
		
		CeaseEvent();
		
		System.DateTime startedTime	= GameTime.Now;
		float elapsedMinutes = 0f;
		
		while(elapsedMinutes < _dissipateTime)
		{
			elapsedMinutes = GameTime.GetMinutesSince(startedTime);
			
			// Runs from 1 down to 0; with 30 dissipate minutes, 15 minutes in gives 0.5.
			_normalizedDissipateTime = 1f - Mathf.Clamp01(elapsedMinutes / _dissipateTime);
			
			// Update Reflection Probe
			Atmosphere.Instance.UpdateEnvironmentReflectionProbe();
			
			UpdateFog();
			UpdateAudio();
			UpdateColors();
			UpdateParticles();
			UpdateIlluminaries();
			
			Shader.SetGlobalFloat("_SkyFade", _normalizedDissipateTime * _affectSkyPercent);
			
			Shader.SetGlobalFloat("_StormFade", _normalizedDissipateTime * _affectFogPercent);
			
			yield return null;
		}
		
		DisableAudio();
		DisableParticles();
		
		ResetWeatherEvent();
		
		// Deactivating stops every coroutine on this object, which ends the sequence.
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Initializes the event.
	/// </summary>
	private void InitializeEvent()
	{
		_normalizedBuildTime = 0f;
		// Build rate per unit, 1 / build time, so the normalized value reaches 1 at the end of the
		// build.
		_normalizedBuildRate = GetBuildRatio(1f);
		
		SetWeatherEvent();
		
		InitializeFog();
		InitializeAudio();
		InitializeParticles();
		InitializeIlluminaries();
		
		Shader.SetGlobalFloat("_Inscattering", _inscattering ? 1f : 0f);
		
		// Must be set last, since the Update methods read it on the first frame of the sequence.
		_fading = true;
	}
	
	/// <summary>
	/// Ceases the event.
	/// </summary>
	private void CeaseEvent()
	{
		_normalizedDissipateTime = 1f;
		_normalizedDissipateRate = GetDissipateRatio(1f);
		_isActive = false;
		
		CeaseFog();
		CeaseAudio();
		CeaseParticles();
		CeaseIlluminaries();
		
		_fading = false;
	}
	
	/// <summary>
	/// Initializes the fog.
	/// </summary>
	private void InitializeFog()
	{
		// No fog specified
		if(!_fog)
			return;
		
		// Rates cover the full distance from the original to the storm target over the build time;
		// Abs makes them magnitudes, and the sign comes from the Update methods.
		_fogVisibilityRate	= GetBuildRatio(_fog.OriginalVisibility - _fogVisibility);
		_fogHeightRate		= GetBuildRatio(_fog.OriginalHeight - _fogHeight);
		
		_fog.SetStorm(true);
	}
	
	/// <summary>
	/// Initializes the audio.
	/// </summary>
	private void InitializeAudio()
	{
		// No audio specified
		if(_audio.Length == 0)
			return;
		
		for(int i = 0; i < _audio.Length; i++)
		{
			_audio[i].AudioSource.gameObject.SetActive(true);
			_audio[i].AudioSource.Play();
			
			// The original volume is captured only the first time; on later runs the source has
			// already been faded to 0, so reading it again would record 0.
			if(!_audio[i].Initialized)
				_audio[i].OriginalVolume = _audio[i].AudioSource.volume;
			_audio[i].VolumeRate = GetBuildRatio(_audio[i].OriginalVolume);
			// Volume starts at zero and rises at VolumeRate up to OriginalVolume, the clamp
			// ceiling.
			_audio[i].AudioSource.volume = 0f;
			_audio[i].Initialized = true;
		}
	}
	
	/// <summary>
	/// Initializes the particles.
	/// </summary>
	private void InitializeParticles()
	{
		// No particles specified
		if(_particles.Length == 0)
			return;
		
		for(int i = 0; i < _particles.Length; i++)
		{
			_particles[i].ParticleSystem.gameObject.SetActive(true);
			_particles[i].ParticleSystem.Play();
			
			// Same capture-once rule as audio, since the emission rate is left at zero after each
			// run.
			if(!_particles[i].Initialized)
			{
				_particles[i].OriginalEmission = _particles[i].ParticleSystem.emissionRate;
			}
			_particles[i].EmissionRate = GetBuildRatio(_particles[i].OriginalEmission);
			_particles[i].ParticleSystem.emissionRate = 0f;
			_particles[i].Initialized = true;
		}
	}
	
	/// <summary>
	/// Initializes the illuminaries.
	/// </summary>
	private void InitializeIlluminaries()
	{
		// Doesn't affect these
		if(!_affectIlluminaries)
			return;
	}
	
	/// <summary>
	/// Updates the fog.
	/// </summary>
	private void UpdateFog()
	{
		// No fog specified
		if(!_fog)
			return;
		
		// Lerp to fog visibility
		_fog.Visibility -= (_fading) ? _fogVisibilityRate * Time.deltaTime : -_fogVisibilityRate * Time.deltaTime;
		// The clamp keeps visibility between the original and target whichever of the two is
		// larger, so overshoot from a large frame delta is cut off.
		_fog.Visibility = Mathf.Clamp(_fog.Visibility, Mathf.Min(_fogVisibility, _fog.OriginalVisibility), Mathf.Max(_fogVisibility, _fog.OriginalVisibility));
		
		// Lerp to fog height
		_fog.Height += (_fading) ? _fogHeightRate * Time.deltaTime : -_fogHeightRate * Time.deltaTime;
		_fog.Height = Mathf.Clamp(_fog.Height, Mathf.Min(_fogHeight, _fog.OriginalHeight), Mathf.Max(_fogHeight, _fog.OriginalHeight));
	}
	
	/// <summary>
	/// Updates the audio.
	/// </summary>
	private void UpdateAudio()
	{
		// No audio specified
		if(_audio.Length == 0)
			return;
		
		for(int i = 0; i < _audio.Length; i++)
		{
			// Raise/Lower audio
			_audio[i].AudioSource.volume += (_fading) ? _audio[i].VolumeRate * Time.deltaTime : -_audio[i].VolumeRate * Time.deltaTime;
			_audio[i].AudioSource.volume = Mathf.Clamp(_audio[i].AudioSource.volume, 0f, _audio[i].OriginalVolume);
		}
	}
	
	/// <summary>
	/// Updates the colors.
	/// </summary>
	private void UpdateColors()
	{
		float normalizedTime = Singleton<GameTime>.Instance.NormalizedTime;
		
		// Get colors
		_sunColor = _sunColorGradient.Evaluate(normalizedTime);
		_moonColor = _moonColorGradient.Evaluate(normalizedTime);
		_ambientSkyColor = _ambientSkyColorGradient.Evaluate(normalizedTime);
		_ambientGroundColor = _ambientGroundColorGradient.Evaluate(normalizedTime);
	}
	
	/// <summary>
	/// Updates the particles.
	/// </summary>
	private void UpdateParticles()
	{
		// No particles specified
		if(_particles.Length == 0)
			return;
		
		for(int i = 0; i < _particles.Length; i++)
		{
			_particles[i].ParticleSystem.emissionRate += (_fading) ? _particles[i].EmissionRate * Time.deltaTime : -_particles[i].EmissionRate * Time.deltaTime;
			_particles[i].ParticleSystem.emissionRate = Mathf.Clamp(_particles[i].ParticleSystem.emissionRate, 0f, _particles[i].OriginalEmission);
		}
	}
	
	/// <summary>
	/// Updates the illuminaries.
	/// </summary>
	private void UpdateIlluminaries()
	{
		// Doesn't affect these
		if(!_affectIlluminaries)
			return;
	}
	
	/// <summary>
	/// Ceases the fog.
	/// </summary>
	private void CeaseFog()
	{
		// No fog specified
		if(!_fog)
			return;
		
		// Dissipate rates come from the current values, not the targets, so a storm stopped
		// mid-build fades back from where it stands over the full dissipate time.
		_fogVisibilityRate	= GetDissipateRatio(_fog.OriginalVisibility - _fog.Visibility);
		_fogHeightRate		= GetDissipateRatio(_fog.OriginalHeight - _fog.Height);
	}
	
	/// <summary>
	/// Ceases the audio.
	/// </summary>
	private void CeaseAudio()
	{
		// No audio specified
		if(_audio.Length == 0)
			return;
		
		for(int i = 0; i < _audio.Length; i++)
		{
			// Uses the current volume so an early stop still reaches zero within the dissipate
			// time.
			_audio[i].VolumeRate = GetDissipateRatio(_audio[i].AudioSource.volume);
		}
	}
	
	/// <summary>
	/// Ceases the particles.
	/// </summary>
	private void CeaseParticles()
	{
		// No particles specified
		if(_particles.Length == 0)
			return;
		
		for(int i = 0; i < _particles.Length; i++)
		{
			_particles[i].EmissionRate = GetDissipateRatio(_particles[i].ParticleSystem.emissionRate);
		}
	}
	
	/// <summary>
	/// Ceases the illuminaries.
	/// </summary>
	private void CeaseIlluminaries()
	{
		// Doesn't affect these
		if(!_affectIlluminaries)
			return;
	}
	
	/// <summary>
	/// Disables the audio.
	/// </summary>
	private void DisableAudio()
	{
		// No audio specified
		if(_audio.Length == 0)
			return;
		
		for(int i = 0; i < _audio.Length; i++)
		{
			_audio[i].AudioSource.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Disables the particles.
	/// </summary>
	private void DisableParticles()
	{
		// No particles specified
		if(_particles.Length == 0)
			return;
		
		for(int i = 0; i < _particles.Length; i++)
		{
			_particles[i].ParticleSystem.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the weather event.
	/// </summary>
	private void SetWeatherEvent()
	{
		if(Singleton<AtmosphereStorm>.Instance)
			Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent = this;
	}
	
	/// <summary>
	/// Resets the weather event.
	/// </summary>
	private void ResetWeatherEvent()
	{
		if(Singleton<AtmosphereStorm>.Instance)
			Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent = null;
		
		if(_fog)
			_fog.SetStorm(false);
		
		Shader.SetGlobalFloat("_Inscattering", 1f);
	}
	
	/// <summary>
	/// Gets the build ratio.
	/// </summary>
	/// <returns>
	/// The build ratio.
	/// </returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	private float GetBuildRatio(float value)
	{
		// A build time of zero makes every rate infinite, so values jump straight to their clamp
		// limits.
		return Mathf.Abs(value / (_buildTime * GameTime.OneGameMinute));
	}
	
	/// <summary>
	/// Gets the dissipate ratio.
	/// </summary>
	/// <returns>
	/// The dissipate ratio.
	/// </returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	private float GetDissipateRatio(float value)
	{
		return Mathf.Abs(value / (_dissipateTime * GameTime.OneGameMinute));
	}
	
	/// <summary>
	/// Gets the normalized fade value.
	/// </summary>
	/// <returns>
	/// The normalized fade value.
	/// </returns>
	public float GetNormalizedFadeValue()
	{
		if(_fading)
			return _normalizedBuildTime;
		
		else
			return _normalizedDissipateTime;
	}
	
	/// <summary>
	/// Gets the sun color.
	/// </summary>
	/// <returns>
	/// The sun color.
	/// </returns>
	/// <param name='sunColor'>
	/// Sun color.
	/// </param>
	public Color GetSunColor(Color sunColor)
	{
		if(!_affectIlluminaries)
			return sunColor;
		
		// Blends toward the storm colour by the current fade progress; it returns the input
		// unchanged when illuminaries are not affected.
		return Color.Lerp(sunColor, _sunColor, (_fading) ? _normalizedBuildTime : _normalizedDissipateTime);
	}
	
	/// <summary>
	/// Gets the moon color.
	/// </summary>
	/// <returns>
	/// The moon color.
	/// </returns>
	/// <param name='moonColor'>
	/// Moon color.
	/// </param>
	public Color GetMoonColor(Color moonColor)
	{
		if(!_affectIlluminaries)
			return moonColor;
		
		return Color.Lerp(moonColor, _moonColor, (_fading) ? _normalizedBuildTime : _normalizedDissipateTime);
	}
	
	/// <summary>
	/// Gets the color of the ambient sky.
	/// </summary>
	/// <returns>
	/// The ambient sky color.
	/// </returns>
	public Color GetAmbientSkyColor()
	{
		return _ambientSkyColor;
	}
	
	/// <summary>
	/// Get the color of the ambient ground.
	/// </summary>
	/// <returns>
	/// The ambient ground color.
	/// </returns>
	/// <param name='groundColor'>
	/// Ground color.
	/// </param>
	public Color GetAmbientGroundColor(Color groundColor)
	{
		// The ground colour is blended whatever the illuminary setting is, unlike the sun and moon
		// colours.
		return Color.Lerp(groundColor, _ambientGroundColor, (_fading) ? _normalizedBuildTime : _normalizedDissipateTime);
	}
	#endregion
	#endregion
}
