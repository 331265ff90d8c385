/*
 * Spawns a prefab one unit in front of this object, along the main camera's level facing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeveloperToolSpawner : MonoBehaviour {
	
	[SerializeField]
	private List<GameObject> _items;
	
	public void Create(GameObject prefab)
	{
		Vector3 dir	= Cameras.Main.transform.forward;
		// Dropping y keeps the spawn at this object's height.
		dir.y = 0;
		dir.Normalize();
		
		Instantiate(prefab, transform.position + dir, Quaternion.identity);
	}
}
