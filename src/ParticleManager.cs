/*
 * Spawns and returns pooled particle effects through ObjectPoolManager. It resets a ParticleSystem
 * on the effect's root object, so a reused instance restarts visible and a returned one is
 * stopped, cleared and hidden. Awake copies the serialized trail container into a static field.
 */
using UnityEngine;

public class ParticleManager : Singleton<ParticleManager>
{
	public static Transform TRAIL_CONTAINER;
	[SerializeField] private Transform _trailContainer;

	public GameObject waterSplash_Small;
	public GameObject waterSplash_Medium;
	public GameObject waterSplash_Large;
	public GameObject dustPoof;
	public GameObject bloodHit;
	public GameObject underwaterBloodHit;
	public GameObject waterBubbles;
	public GameObject woodChips;
	
	public GameObject bubbleBurst;

	public GameObject piscusAttackBlood;

	public GameObject playerBubbles;

	public GameObject PARTICLE_COOKING_SMOKE;

	void Awake()
	{
		TRAIL_CONTAINER = _trailContainer;
	}

	

	/// <summary>
	/// A null or destroyed prefab returns null before the pool is touched. The default rotation is
	/// zero Euler angles, which gives Quaternion.identity.
	/// </summary>
	public static GameObject CreateParticle(GameObject particle, Vector3 position, Vector3 rotation = new Vector3())
	{
		if (!particle)
		{
			return null;
		}

		GameObject createdParticle = ObjectPoolManager.CreatePooled(particle, position, Quaternion.Euler(rotation));
		
		ParticleSystem ps = createdParticle.GetComponent<ParticleSystem>();
		if (ps)
		{
			ps.GetComponent<Renderer>().enabled = true;
			ps.time = 0f;
			ps.Clear();
			ps.Play();
		}

		return createdParticle;
	}

	public static void DestroyParticle(GameObject particle)
	{
		if (!particle)
		{
			return;
		}

		ParticleSystem ps = particle.GetComponent<ParticleSystem>();
		if (ps)
		{
			ps.Stop();
			ps.time = 0f;
			ps.Clear();
			ps.GetComponent<Renderer>().enabled = false;
		}
		
		ObjectPoolManager.DestroyPooled(particle);
	}
}
