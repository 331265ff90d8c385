using Prinelix.Crafting;
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class IDoorMixins
    {
        #region Unity Methods
        /// <summary>
        /// Swings the doors open, or shut when they are open, and ends with SetDoorState. While
        /// they swing the doors ignore raycasts and a second call does nothing. A container spawns
        /// its loot the first time it is opened.
        /// </summary>
        public static void Open(this IDoor door)
        {
            if (door.IsOpening)
                return;

            door.IsOpening = true;
            bool opening = !door.IsOpened;

            IContainer container = door as IContainer;
            if (opening && container != null && container.FirstOpen)
            {
                container.FirstOpen = false;
                SpawnLoot(container);
            }

            EventManager.RaiseEvent(new PlayAudioEvent(opening ? door.OpenSound : door.CloseSound));

            float duration = 0f;
            foreach (Door leaf in door.Doors)
            {
                float leafDuration = opening ? leaf.OpeningDuration : leaf.ClosingDuration;
                duration = Mathf.Max(duration, leafDuration);

                leaf.gameObject.layer = Layers.IGNORE_RAYCAST;
                LeanTween.cancel(leaf.gameObject);
                LeanTween.value(leaf.gameObject, leaf.RotateDoor, opening ? 0f : leaf.RangeOfMotion, opening ? leaf.RangeOfMotion : 0f, leafDuration)
                    .setEase(opening ? leaf.OpeningEaseType : leaf.ClosingEaseType);
            }

            LeanTween.value(door.gameObject, 0f, 1f, duration).setOnComplete(door.SetDoorState);
        }

        /// <summary>
        /// One loot roll per slot of the container's spawner, seeded by the container's position
        /// and the slot index; the loot is placed at the slot.
        /// </summary>
        private static void SpawnLoot(IContainer container)
        {
            if (!container.ObjectSpawner || container.ObjectSpawner.slots == null)
                return;

            LootContainer.Slot[] slots = container.ObjectSpawner.slots;
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject loot = Singleton<LootContainerManager>.Instance.SpawnLoot(slots[i].slotType, container.transform.position, i);
                if (loot)
                {
                    loot.transform.position = slots[i].slotPosition.position;
                    loot.transform.rotation = slots[i].slotPosition.rotation;
                }
            }
        }

        /// <summary>
        /// Acts only while a door is opening: it flips the opened state, ends the opening, and
        /// copies this object's layer to each door.
        /// </summary>
        public static void SetDoorState(this IDoor door)
        {
            if (door.IsOpening)
            {
                door.IsOpened = !door.IsOpened;
                door.IsOpening = false;

                foreach (Door door1 in door.Doors)
                {
                    door1.gameObject.layer = door.gameObject.layer;
                }
            }
        }
        #endregion
    }
}
