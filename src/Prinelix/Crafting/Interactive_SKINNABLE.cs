/*
 * Makes an interactive object skinnable, exposing its meat type, required skill, yield quantity
 * and progress counters. Save and Load extend the base object's JSON with a "Skinnable" child that
 * the shared ISkinnableMixins helpers write and read, so any ISkinnable persists the same three
 * fields. Disintegrate takes a skinnable out of raycasts, fades it with a stipple shader value
 * over three seconds and then destroys it.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using Prinelix.Serialization;
using FullInspector;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting
{
	public class Interactive_SKINNABLE : InteractiveObject, ISkinnable
	{
		#region Editor Fields
		[InspectorHeader("Skinning")]
		[SerializeField] SkinningMeatType _meatType;
		[SerializeField] SkillType _skillRequired;
		[SerializeField] bool _canSkin;
		[SerializeField] int _quantity;
		#endregion

		public SkinningMeatType MeatType { get { return _meatType; } }
		public SkillType SkillRequired { get { return _skillRequired; } }
		public bool CanSkin { get { return _canSkin; } set { _canSkin = value; } }
		public int Quantity { get { return _quantity; } }

		public int Skinned { get; set; }
		public int FailedAttempts { get; set; }
		public bool IsAlive { get; set; }

		#region Saving & Loading
		public override JObject Save()
		{
			// Base fields are written first, and the skinning state is nested under its own key so
			// it does not collide with them.
			var data = base.Save();

			var child = this.SaveSkinnable();
			data.AddField("Skinnable", child);

			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			// Data without this child leaves the skinning state at its current values.
			var child = data.GetField("Skinnable");
			if (child != null)
			{
				this.LoadSkinnable(child);
			}
		}
		#endregion
		/// <summary>
		/// Explicit IBase implementation that forwards to the MonoBehaviour's own gameObject.
		/// </summary>
		GameObject IBase.gameObject { get { return gameObject; } }

	}

	#region Mixins

	public static class ISkinnableMixins
	{
		public static void Disintegrate(this ISkinnable skinnable)
		{
			// Putting the whole hierarchy on the ignore-raycast layer stops the object from being
			// picked while it fades.
			skinnable.transform.SetLayerRecursively(Layers.IGNORE_RAYCAST);
			Timing.RunCoroutine(Disintegrate_Sequence(skinnable));
		}

		const float DISINTEGRATE_TIME = 3f;
		static IEnumerator<float> Disintegrate_Sequence(ISkinnable skinnable)
		{
			var timer = 0f;
			// Roughly 1/3, so timer * rate reaches 1 at DISINTEGRATE_TIME; after 1.5 s, for
			// example, the stipple value is 0.5.
			var rate = .33333334f;
			while(timer < DISINTEGRATE_TIME)
			{
				timer += Time.deltaTime;

				Stipple(skinnable, Mathf.Clamp01(timer * rate));

				// Yields once per frame, and Destroy runs only after the loop ends, once timer
				// reaches 3 s.
				yield return 0f;
			}

			skinnable.Destroy();
		}

		static void Stipple(ISkinnable skinnable, float value)
		{
			// Apply stipple effect to renderers.
			for(int i = 0; i < skinnable.renderers.Length; i++)
			{
				for(int j = 0; j < skinnable.renderers[i].materials.Length; j++)
				{
					// Every material of every renderer gets the same value, so the whole model
					// fades together.
					skinnable.renderers[i].materials[j].SetFloat("_Stippling", value);
				}
			}
		}

		#region Saving and Loading

		public static JObject SaveSkinnable(this ISkinnable skinnable)
		{
			var data = new JObject();

			data.AddField("CanSkin", skinnable.CanSkin);
			// The counters are stored as floats and read back with GetValue<int>.
			data.AddField("Skinned", (float)skinnable.Skinned);
			data.AddField("Failed", (float)skinnable.FailedAttempts);

			return data;
		}

		public static void LoadSkinnable(this ISkinnable skinnable, JObject data)
		{
			// Each field is optional, and a missing key leaves the current value unchanged.
			var canHarvest = data.GetField("CanSkin");
			if(canHarvest != null)
			{
				skinnable.CanSkin = canHarvest.GetValue<bool>();
			}

			var gathered = data.GetField("Skinned");
			if(gathered != null)
			{
				skinnable.Skinned = gathered.GetValue<int>();
			}

			var failed = data.GetField("Failed");
			if(failed != null)
			{
				skinnable.FailedAttempts = failed.GetValue<int>();
			}
		}
		#endregion
	}
	#endregion
}
