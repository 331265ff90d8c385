using UnityEngine;

public class ParticlePoolDestroy : MonoBehaviour
{
	private ParticleSystem _ps;
	[SerializeField] private bool _pool = false;

	void Awake()
	{
		_ps = GetComponent<ParticleSystem>();
	}

	void Update ()
	{
		// Finished effects are returned to the pool when _pool is set, otherwise destroyed here.
		if (_ps)
		{
			if (!_ps.IsAlive())
			{
				if (_pool)
				{
					ParticleManager.DestroyParticle(this.gameObject);
				}
				else
				{
					Destroy(this.gameObject);
				}
			}
		}
	}
}
