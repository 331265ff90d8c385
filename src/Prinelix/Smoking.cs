/*
 * Counts down the game hours a food item still needs to be smoked, subtracting one frame's
 * game-hour delta per Smoke call. Progress is written to the food's renderers as the "_Smoked"
 * shader float. At zero the food stops spoiling, gains a "Smoked" name prefix, and a completion
 * sound plays. Save and Load persist the remaining hours.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	public class Smoking : MonoBehaviour
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private InteractiveObject_FOOD _food;
		
		[SerializeField]
		private float _smokingHours;

		/// <summary>
		/// Full duration captured in Start; it is both the clamp ceiling and the progress
		/// denominator.
		/// </summary>
		private float _originalSmokingHours;

		public InteractiveObject_FOOD Food
		{
			get { return _food; }
		}

		private bool _smoked;

		public bool Smoked
		{
			get { return _smoked; }
		}

		private void Start()
		{
			_food.Smoking = this;

			_originalSmokingHours = _smokingHours;
		}
		
		public void Smoke()
		{
			SmokeManual(GameTime.DeltaTimeHour);
		}

		public void SmokeManual( float hours )
		{
			if ( _smoked )
				return;
			
			_smokingHours -= hours;
			// Keeps the remaining hours between 0 and the full duration, so negative input cannot
			// push it above the start.
			_smokingHours = Mathf.Clamp(_smokingHours, 0, _originalSmokingHours);

			SetSmokingInShader();

			if ( _smokingHours <= 0 )
			{
				_smoked = true;

				_food.Spoilable = false;

				Food.OriginalDisplayName = "Smoked " + _food.Selecting.DisplayName;

				Singleton<AudioManager>.Instance.PlaySound(Singleton<AudioManager>.Instance.SOUNDEFFECT_SMOKING_COMPLETED, 1f, true);
			}
		}

		private void SetSmokingInShader()
		{
			// Example: 4 hours total with 1 remaining gives 0.75.
			float amt = _smoked ? 1 : Mathf.Clamp01(1 - _smokingHours / _originalSmokingHours);

			for ( int i = 0; i < _food.renderers.Length; ++i )
			{
				_food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
				_food.PropertyBlock.SetFloat("_Smoked", amt);
				_food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
			}
		}

		private void OnApplicationFocus( bool focus )
		{
			if ( focus )
				SetSmokingInShader();
		}

		public JObject Save()
		{
			JObject data = new JObject();

			data.AddField("SmokingHours", _smokingHours);

			return data;
		}

		public void Load( JObject data )
		{
			// Requires the SmokingHours field; unlike SmokeManual, it neither clears Spoilable nor
			// plays the sound.
			_smokingHours = data.GetField("SmokingHours").GetValue<float>();

			if ( _smokingHours <= 0 )
			{
				Food.OriginalDisplayName = "Smoked " + _food.Selecting.DisplayName;
				_smoked = true;
			}

			SetSmokingInShader();
		}
	}
}
