/*
 * Makes a lantern whose light, particles and emission follow day and night. It starts unlit during
 * the day, is reset at each sunset event, and toggles when interacted with or used. Emission is
 * set through a property block, so the shared renderer materials stay unchanged.
 */
using UnityEngine;
using Prinelix;

public class InteractiveObject_LANTERN : InteractiveObject
{
	[SerializeField] Light _light;
	[SerializeField] GameObject _particles;

	MaterialPropertyBlock _propertyBlock;

	protected override void Start()
	{
		base.Start();

		_light.enabled = !Singleton<Atmosphere>.Instance.DayTime;
		_particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
		SetEmission();

		Singleton<Atmosphere>.Instance.SunsetEvent += TriggerLight;
	}

	/// <summary>
	/// Unsubscribing stops the sunset event from calling into a destroyed lantern, and the null
	/// check covers an atmosphere that is already gone.
	/// </summary>
	void OnDestroy()
	{
		if (Singleton<Atmosphere>.Instance)
		{
			Singleton<Atmosphere>.Instance.SunsetEvent -= TriggerLight;
		}
	}

	public override bool Interact()
	{
		TriggerLight(true);

		return base.Interact();
	}

	public override void Use()
	{
		base.Use();

		TriggerLight(true);
	}

	void TriggerLight()
	{
		TriggerLight(false);
	}

	void TriggerLight(bool manual)
	{
		if (manual)
		{
			_light.enabled = !_light.enabled;
			// A manual toggle flips the light at any time, but the particles only turn on at
			// night, and they turn off if they were already active.
			_particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime && !_particles.activeSelf);
		}
		else
		{
			_light.enabled = !Singleton<Atmosphere>.Instance.DayTime;
			_particles.SetActive(!Singleton<Atmosphere>.Instance.DayTime);
		}
		SetEmission();
	}

	void SetEmission()
	{
		if (_propertyBlock == null)
		{
			_propertyBlock = new MaterialPropertyBlock();
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].GetPropertyBlock(_propertyBlock);

			// The multiplier is 20 when lit and 0 when dark. The block is read back for each
			// renderer first, so its other values are kept.
			_propertyBlock.SetFloat("_Multiplier", _light.enabled ? 20f : 0f);

			renderers[i].SetPropertyBlock(_propertyBlock);
		}
	}
}
