using UnityEngine;

/// <summary>
/// Sits on a ragdoll limb's rigidbody and points back to the interactive object that owns the
/// ragdoll, so rays and projectiles that hit the limb reach the creature.
/// </summary>
public class RagdollChild : MonoBehaviour
{
    [SerializeField]
    private InteractiveObject _interactiveObject;

    public InteractiveObject InteractiveObject { get { return _interactiveObject; } }
}
