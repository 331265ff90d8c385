/*
 * Turns this object every frame so its forward axis points at the player, who is found once by tag
 * in Start. Turning stops if the player object is destroyed.
 */
using UnityEngine;

public class IslandBillboards : MonoBehaviour
{

    private Transform player;

    private Transform pTransform;
    private Vector3 offset;

    private void Awake ()
    {
        pTransform = GetComponent<Transform>();
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        offset = pTransform.position - Vector3.zero;
    }

    private void Update()
    {
        if (!player) return;
        pTransform.LookAt(player);
    }


}
