using UnityEngine;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Engine sound of a boat: a loop that runs while the player operates it, its pitch and volume
	/// following the throttle.
	/// </summary>
	public class VehicleAudio : MonoBehaviour
	{
		[SerializeField]
		private AudioSource _engine;
		[SerializeField]
		private float _idlePitch = 0.8f;
		[SerializeField]
		private float _fullPitch = 1.5f;
		[SerializeField]
		private float _idleVolume = 0.3f;
		[SerializeField]
		private float _fullVolume = 1f;

		public void StartVehicle()
		{
			_engine.loop = true;
			_engine.pitch = _idlePitch;
			_engine.volume = _idleVolume;
			_engine.Play();
		}

		public void StopVehicle()
		{
			_engine.Stop();
		}

		/// <summary>
		/// Throttle runs from -1 (full reverse) to 1; either way the engine works harder. Pitch eases
		/// towards its target so the engine spins up and down.
		/// </summary>
		public void RunVehicle(float throttle)
		{
			var power = Mathf.Clamp01(Mathf.Abs(throttle));
			_engine.pitch = Mathf.Lerp(_engine.pitch, Mathf.Lerp(_idlePitch, _fullPitch, power), Time.deltaTime * 2f);
			_engine.volume = Mathf.Lerp(_idleVolume, _fullVolume, power);
		}
	}
}
