/*
 * Poisons the player when the player's own collider enters this trigger; colliders on any other
 * transform are ignored.
 */
using UnityEngine;

public class SeaUrchins : MonoBehaviour {

    private Transform _player;

    private void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.transform == _player)
        {
            Singleton<PlayerStatistics>.Instance.ApplyStatusEffect(StatusEffect.POISON);
        }
    }
}
