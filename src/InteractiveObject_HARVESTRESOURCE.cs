/*
 * Makes a harvestable resource. Each hit plays an optional hit particle and sound. When destroyed,
 * it spawns each resource prefab at its paired spawn point and plays optional harvest effects
 * before the base destroy runs.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix;

public class InteractiveObject_HARVESTRESOURCE : InteractiveObject {

	[SerializeField] GameObject[] _resources;
	[SerializeField] Transform[] _resourceSpawns;
	[SerializeField] GameObject _hitParticle;
	[SerializeField] GameObject _harvestParticle;
	[SerializeField] Transform _particlePos;
	[SerializeField] AudioClip _hitSound;
	[SerializeField] AudioClip _harvestSound;

	public override void Damage(float damage)
	{
		// The particle and the sound are each optional, and a missing one is simply skipped.
		if(_hitParticle)
		{
			ParticleManager.CreateParticle(_hitParticle, _particlePos.position, Vector3.zero);
		}
		if(_hitSound)
		{
			Singleton<AudioManager>.Instance.PlaySound(_hitSound, 1f, true);
		}
		base.Damage (damage);
	}

	public override void Destroy()
	{
		for (int i = 0; i < _resources.Length; i++)
		{
			// Resources and spawn points are paired by index, so _resourceSpawns needs at least as
			// many entries as _resources.
			Instantiate(_resources[i], _resourceSpawns[i].position, _resourceSpawns[i].rotation);
		}
		if(_harvestParticle)
		{
			ParticleManager.CreateParticle(_harvestParticle, _particlePos.position, Vector3.zero);
		}
		if(_harvestSound)
		{
			Singleton<AudioManager>.Instance.PlaySound(_harvestSound, 1f, true);
		}
		base.Destroy();
	}
}
