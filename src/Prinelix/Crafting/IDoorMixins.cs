using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class IDoorMixins
    {
        #region Unity Methods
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
