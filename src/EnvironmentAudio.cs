/*
 * Drives two ocean ambience sources from the main camera's height relative to the wave surface
 * under it. Start caches the camera, sets up each source's low-pass filter and subscribes to the
 * underwater toggle, which OnDestroy removes. The toggle only switches the filters on or off,
 * while Update recomputes both volumes every frame, scaled by the environment volume setting.
 */
using Ceto;
using UnityEngine;

public class EnvironmentAudio : MonoBehaviour
{
	#region Fields
	
	#region Private
	
	[SerializeField]
	private AudioSource _oceanCalm;
	
	[SerializeField]
	private AudioSource _oceanDeep;
	
	private AudioLowPassFilter _oceanLowPass;
	private AudioLowPassFilter _oceanDeepLowPass;
	
	private Transform _mainCamera;
	#endregion
	#endregion
	
	#region Public methods
	
	#region Private methods
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		_mainCamera = Camera.main.transform;
		
		_oceanCalm.priority = 64;
		_oceanLowPass = _oceanCalm.GetComponent<AudioLowPassFilter>();
		_oceanLowPass.lowpassResonanceQ = 2.0f;
		// Once enabled, the calm layer keeps more high end at 250 Hz than the deep layer does at
		// 80 Hz.
		_oceanLowPass.cutoffFrequency = 250f;
		
		_oceanDeep.priority = 64;
		_oceanDeepLowPass = _oceanDeep.GetComponent<AudioLowPassFilter>();
		_oceanDeepLowPass.lowpassResonanceQ = 2.0f;
		_oceanDeepLowPass.cutoffFrequency = 80f;
		
		if(Cameras.Instance)
			Cameras.Instance.ToggleUnderwater += ToggleAudio;
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		if(Cameras.Instance)
			Cameras.Instance.ToggleUnderwater -= ToggleAudio;
	}
	
	/// <summary>
	/// Toggles the audio.
	/// </summary>
	/// <param name='underwater'>
	/// If set to <c>true</c> underwater.
	/// </param>
	private void ToggleAudio(bool underwater)
	{
		if(underwater)
		{
			_oceanLowPass.enabled = true;
			_oceanDeepLowPass.enabled = true;
			
			// Update overwrites these volumes on the next frame.
			_oceanCalm.volume = 0.2f * Options.AudioSettings.EnvironmentVolume;
			_oceanDeep.volume = 0.2f * Options.AudioSettings.EnvironmentVolume;
		}
		else
		{
			_oceanLowPass.enabled = false;
			_oceanDeepLowPass.enabled = false;
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// World y is used as depth, so zero is the reference level and values below it are
		// negative.
		float depth = _mainCamera.position.y;
		float surfaceTension = Ocean.Instance.QueryWaves(_mainCamera.position.x, _mainCamera.position.z);
		
		// The camera is under the water when it is below the wave height at its own x and z.
		if(depth < surfaceTension)
		{
			// At y = -10, calm is (1 - 0.5) * 0.5 = 0.25 and deep is (1 - 1) * 0.5 = 0. Calm falls
			// silent 20 units down and deep 10 units down. Under a crest above zero, both stay at
			// 0.5.
			_oceanCalm.volume = Mathf.Clamp01(1f - Mathf.Clamp01(-depth * 0.05f)) * 0.5f;
			_oceanCalm.volume *= Options.AudioSettings.EnvironmentVolume;
			_oceanDeep.volume = Mathf.Clamp01(1f - Mathf.Clamp01(-depth * 0.1f)) * 0.5f;
			_oceanDeep.volume *= Options.AudioSettings.EnvironmentVolume;
		}
		else
		{
			// Above the water, calm fades out by 10 units up. Deep is capped at 0.1 and fades out
			// by about 66.7 units up.
			_oceanCalm.volume = Mathf.Clamp01(1f - Mathf.Clamp01(depth * 0.1f)) * 0.5f;
			_oceanCalm.volume *= Options.AudioSettings.EnvironmentVolume;
			_oceanDeep.volume = 0.1f	* Mathf.Clamp01(1f - Mathf.Clamp01(depth * 0.015f));
			_oceanDeep.volume *= Options.AudioSettings.EnvironmentVolume;
		}
	}
	#endregion
	#endregion
}
