/*
 * Makes a flashlight that stays lit only while the use key is held, draining durability by the
 * seconds elapsed. Below 30% of its original durability the light flickers with Perlin noise, and
 * at zero it turns off and can no longer be used.
 */
using UnityEngine;
using System.Collections;

public class InteractiveObject_FLASHLIGHT : InteractiveObject
{
	Light _light;
	float _random;

	protected override void Start()
	{
		base.Start();

		_light = GetComponentInChildren<Light>();
		_light.enabled = false;
		// Each flashlight gets its own random noise offset, so separate flashlights do not flicker
		// in step.
		_random = Random.Range(0.0f, 2147483647.0f);
	}

	public override void Use()
	{
		base.Use();

		StartCoroutine(Light());
	}

	IEnumerator Light()
	{
		_light.enabled = true;
		while (CInput.GetKey("UseItem"))
		{
			DurabilityPoints -= Time.deltaTime;

			if (DurabilityPoints < OriginalDurabilityPoints * 0.30f)
			{
				float noise = Mathf.PerlinNoise(_random, Time.time * 6);
				_light.intensity = Mathf.Lerp(0.1f, 1f, noise);
				if (DurabilityPoints <= 0)
				{
					CanUse = false;
					CanUseOnObjects = false;

					_light.enabled = false;
					yield break;
				}
			}

			yield return null;
		}
		_light.enabled = false;
	}
}
