/*
 * Trigger volume for a ledge. When the Player-tagged collider enters, it becomes both the active
 * and the current ledge on PlayerMovement. On exit it clears both, but only if it is still the
 * active one.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Player_Ledge : MonoBehaviour 
{
    public Transform LandPos;
    public bool IsRaft;

    private PlayerMovement _playerMove;

    private void Start()
    {
        _playerMove = Singleton<PlayerMovement>.Instance;
    }

    private void OnTriggerEnter(Collider collided)
    {
        if (collided.gameObject.CompareTag("Player"))
        {
            _playerMove.activeLedge = this;
            _playerMove.currentLedge = this;
        }
    }

    private void OnTriggerExit(Collider collided)
    {
        if (collided.gameObject.CompareTag("Player"))
        {
            // This check keeps an earlier ledge from clearing a newer one entered while both
            // overlapped.
            if (_playerMove.activeLedge == this)
            {
                _playerMove.activeLedge = null;
                _playerMove.currentLedge = null;
            }
        }
    }
}
