/*
 * Each frame, turns the object so its forward axis points along the line from the main camera
 * through the object.
 */
using UnityEngine;

namespace Prinelix.Terrain
{
	public class IslandBillboard : MonoBehaviour {

		void Update () {
			Vector3 targetVector = ((Camera.main.transform.position - transform.position).normalized) * -1;
			transform.rotation = Quaternion.LookRotation(targetVector);
		}
	}
}
