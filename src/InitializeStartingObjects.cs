/*
 * On a new game only, instantiates each configured starting prefab at its set position with no
 * rotation. The prefabs marked Pickup are then pushed onto the holder's storage.
 */
using System;

using Prinelix;
using Prinelix.Crafting;

using UnityEngine;

public class InitializeStartingObjects : MonoBehaviour
{
    [SerializeField]
    private StartingPrefabs[] _startingPrefabs = null;

    private void Start()
    {
        if(Game.State == GameState.NEW_GAME)
        {
            foreach (StartingPrefabs obj in _startingPrefabs)
            {
                GameObject prefab = (GameObject)Instantiate(obj.Prefab, obj.Position, Quaternion.identity);
                InteractiveObject io = prefab.GetComponent<InteractiveObject>();

                if(obj.Pickup)
                {
                    FISingleton<Holder>.Instance.Storage.Push(io);
                }
            }
        }
    }

    [Serializable]
    public class StartingPrefabs
    {
        public GameObject Prefab;
        public Vector3 Position;
        /// <summary>
        /// When true, the spawned object's root InteractiveObject is pushed into the holder's
        /// Storage right after it is instantiated.
        /// </summary>
        public bool Pickup;
    }
}
