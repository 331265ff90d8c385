/*
 * Starts an interaction as a coroutine on the player movement object. The interactable acts on the
 * given object when that object is alive, and otherwise interacts on its own. On success the
 * combination sound plays, using the player type when there is no other object.
 */
using System.Collections;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class IInteractableMixins
    {
        #region Methods

        public static void Interact_(this IInteractable interactable, IBase interactee = null)
        {
            if (interactable.IsNullOrDestroyed())
            {
                return;
            }

            Singleton<PlayerMovement>.Instance.StartCoroutine(Interact_Sequence(interactable, interactee));
        }

        private static IEnumerator Interact_Sequence(IInteractable interactable, IBase interactee = null)
        {
            var success = !interactee.IsNullOrDestroyed() ? interactable.InteractWithObject(interactee) : interactable.Interact();

            if (success)
            {
                Singleton<AudioManager>.Instance.PlayComboAudio(interactable.CType.IType, !interactee.IsNullOrDestroyed() ? interactee.CType.IType : InteractiveObjectType.PLAYER, true);
            }

            yield break;
		}
        #endregion
    }
}
