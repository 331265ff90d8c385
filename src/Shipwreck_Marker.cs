using UnityEngine;

public class Shipwreck_Marker : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Keeps the marker at a fixed height of 0.2 whatever height it was placed at.
		transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
	}
}
