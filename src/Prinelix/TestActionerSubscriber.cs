/*
 * Adds an inspector-configured action to the Actioner on the same GameObject whenever that
 * Actioner gathers actions for an object carrying a Skinning component. The subscription is made
 * in Start, so the Actioner must already be attached by then.
 */
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public class TestActionerSubscriber : MonoBehaviour
    {
        private Actioner _actioner;
        [SerializeField]
        private ActionerAction _action;
        void Start()
        {
            _actioner = GetComponent<Actioner>();
            _actioner.GetActions += Actioner_GetActions;
        }
        void Actioner_GetActions(IPickupable pickupable)
        {
            if (pickupable.gameObject.GetComponent<Skinning>())
            {
                _actioner.Actions.Add(_action);
            }
        }
        public void Skin(IPickupable pickupable)
        {
            Skinning skinner = pickupable.gameObject.GetComponent<Skinning>();
        }
    }
}
