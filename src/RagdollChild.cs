using UnityEngine;

/// <summary>
/// Sits on a ragdoll limb's rigidbody and points back to the interactive object that owns the
/// ragdoll, so rays and projectiles that hit the limb reach the creature.
/// </summary>
public class RagdollChild : MonoBehaviour
{
    [SerializeField]
    private InteractiveObject _interactiveObject;

    /// <summary>
    /// Unassigned, the owner is the nearest interactive object up the hierarchy.
    /// </summary>
    public InteractiveObject InteractiveObject
    {
        get
        {
            if (!_interactiveObject) _interactiveObject = GetComponentInParent<InteractiveObject>();
            return _interactiveObject;
        }
    }
}
