/*
 * Holds an inspector-set array of slots, each pairing a LootContainerManager container type with a
 * Transform giving its position.
 */
using UnityEngine;

public class LootContainer : MonoBehaviour
{
    [SerializeField]
    private Slot[] _slots;
    public Slot[] slots
    {
        get
        {
            return _slots;
        }
    }

    [System.Serializable]
    public class Slot
    {
        public LootContainerManager.Containers slotType;
        public Transform slotPosition;
    }
}
