/*
 * Marks an object as bait that calls its listed predator species toward itself. When attacked, it
 * spawns particles parented to itself, and it is destroyed afterwards unless flagged not to be.
 */
using UnityEngine;

public class PiscusBait : MonoBehaviour {

	public bool beingPursude;
	public PiscusInspectionManager.PiscusType[] Predetors;
	public bool destroyAfterAttack = true;
	
	public bool baitReady;
	public GameObject attackedParticles;
	
	private GameObject spawnedObject;
	
	public void Start()
	{
		// An object tagged Player is made ready at once and is never destroyed by BaitDestroy.
		if(gameObject.tag == "Player")
		{
			destroyAfterAttack = false;
			baitReady = true;
		}
	}
	
	public void AttractPiscusPing()
	{
		Singleton<PiscusInspectionManager>.Instance.TriggerPiscus(transform.position, Predetors);
	}
	
	public void BaitAttacked()
	{
		if(attackedParticles)
		{
			spawnedObject = Instantiate(attackedParticles, transform.position, Quaternion.identity) as GameObject;
			spawnedObject.transform.parent = transform;
		}
	}
	
	public void BaitDestroy()
	{
		if(destroyAfterAttack)
		{
			Destroy(gameObject);
		}
	}
}
