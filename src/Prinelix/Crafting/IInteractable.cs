/*
 * Interaction contract: a flag, plus plain and object-targeted calls that each return bool.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IInteractable : IBase
    {
        bool CanInteract { get; set; }

        bool Interact();
        bool InteractWithObject(IBase obj);
    }
}
