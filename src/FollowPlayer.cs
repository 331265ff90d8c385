using UnityEngine;

/// <summary>
/// meant for particle systems so have calculations done based on player movement
/// </summary>
public class FollowPlayer : MonoBehaviour {

	private float _y;

	// Use this for initialization
	void Awake ()
	{
		// The starting height is kept as an offset above the player, not as a world height.
		_y = transform.position.y;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Follows the player on all axes, so the object's own x and z are overwritten every frame.
		Vector3 pos = Singleton<PlayerMovement>.Instance.transform.position;
		pos.y += _y;
		transform.position = pos;
	}
}
