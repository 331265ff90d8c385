using UnityEngine;
using Prinelix.Crafting;

/// <summary>
/// Attached to ladder objects that the player can climb.
/// </summary>
public class Ladders : MonoBehaviour
{
    public bool isTree;
    public Transform LandPos;

    [HideInInspector]
    public Transform Trans;
    [HideInInspector]
    public BoxCollider LadderCollider;
    [SerializeField]
    private BaseObject _baseObject;

    // Use this for Interialization
    void Awake()
    {
        Trans = GetComponent<Transform>();
        LadderCollider = GetComponent<BoxCollider>();
    }

    // Run When something ENTER this obect
    void OnTriggerEnter(Collider collided)
    {
        //looking for player to ENTER
        if (collided.gameObject.CompareTag("Player"))
        {
            IsLadder();
        }
    }
    // Run When something EXIT this obect
    void OnTriggerExit(Collider collided)
    {
        //looking for player to EXIT
        if (collided.gameObject.CompareTag("Player"))
        {
            IsNotLadder();
        }
    }

    // Is the player on the ladder
    void IsLadder()
    {
        //active ladder = true
        Singleton<PlayerMovement>.Instance.activeLadder = this;
    }
    // Is NOT the player on the ladder
    void IsNotLadder()
    {
        //if we're climbing this ladder, push the player off it
        if (Singleton<PlayerMovement>.Instance.activeLadder == this)
        {
            if (Singleton<PlayerMovement>.Instance.isClimbingLadder)
            {
                // Only the upward part is scaled by deltaTime, so the player is pushed a full unit
                // backward but barely lifted.
                Singleton<PlayerMovement>.Instance.CharacterController.Move(-Singleton<PlayerMovement>.Instance.transform.forward * 1.0f + Singleton<PlayerMovement>.Instance.transform.up * 0.2f * Time.deltaTime);
            }
            // active ladder = false
            Singleton<PlayerMovement>.Instance.activeLadder = null;
            //and NOT climbing ladder
            Singleton<PlayerMovement>.Instance.isClimbingLadder = false;
        }
    }
}
