/*
 * Makes a single-use flare. The first Use hides the lid, shows the particles and counts one-second
 * ticks up to 60, then stops emission and hides the particles five seconds later; later Use calls
 * do nothing. The tick count is saved and loaded.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using Prinelix;
using System.Collections;

public class InteractiveObject_FLARE : InteractiveObject
{
	[SerializeField] GameObject _flareLid;
	[SerializeField] GameObject _particles;

	bool used;
	float _flareTimer = 0;

	public override void Use()
	{
		if (!used)
		{
			used = true;
			
			StartFlare();
			base.Use();
		}
	}

	void StartFlare()
	{
		_flareLid.SetActive(false);
		_particles.SetActive(true);

		StartCoroutine("FlareTimer");
	}

	IEnumerator FlareTimer()
	{
		// One tick per second, so a fresh flare burns for about 60 seconds.
		while(_flareTimer < 60)
		{
			_flareTimer ++;
			yield return new WaitForSeconds(1);
		}
		if(_flareTimer >= 60)
		{
			_particles.GetComponent<ParticleSystem>().Stop(true);
			// Stop(true) also halts emission on child systems, and the five-second wait lets the
			// particles already emitted fade before the object is hidden.
			yield return new WaitForSeconds(5);
			_particles.SetActive(false);	
		}
		yield return null;
	}

	public override JObject Save()
	{
		JObject json = base.Save();
		json.AddField("flareTimer", JSerializer.Serialize(_flareTimer));
		return json;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		float flareTimer = data.GetField("flareTimer").GetValue<float>();
		_flareTimer = flareTimer;
	}	
}
