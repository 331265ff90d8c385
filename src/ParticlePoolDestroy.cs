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
		// Nothing happens unless _pool is set, so objects without pooling are never removed here.
		if (_ps && _pool)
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
