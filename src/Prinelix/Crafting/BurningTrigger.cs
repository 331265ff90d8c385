/*
 * Trigger volume for a campfire: colliders carrying a Cooking component are handed to the fire on
 * entry and taken off it on exit, and all other colliders are ignored.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class BurningTrigger : MonoBehaviour
    {
        #region Editor Fields
        [SerializeField] private Construction_CAMPFIRE _fire;
        #endregion

        #region Unity Methods

        private void OnTriggerEnter(Collider collided)
        {
            var cookable = collided.GetComponent<Cooking>();

            if (!cookable)
            {
                return;
            }

            // A crab is killed only when the fire accepts it as a cookable; any other food that
            // enters is just added.
            if (_fire.AddCookable(cookable))
            {
                if (cookable.Food.CType.IType == InteractiveObjectType.ANIMALS_CRAB)
                {
                    cookable.Food.Kill();
                }
            }
        }

        private void OnTriggerExit(Collider collided)
        {
            var cookable = collided.GetComponent<Cooking>();

            if (!cookable)
            {
                return;
            }

            _fire.RemoveCookable(cookable);
        }
        #endregion
    }
}
