/*
 * Collects the actions offered for the object under the raycaster and runs them with a
 * hold-to-interact key. On entering a target it first raises GetInteractionActions so listeners
 * can add actions, then adds its own action if the target can be interacted with. Leaving the
 * target clears the list. A Pickup press shorter than 0.35 s, or a press with no actions, is
 * reported as falling through. A longer hold invokes the first action's callback with the item in
 * hand.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Events;


namespace Prinelix.Crafting
{
    [Serializable]
    public class GameActionEvent : UnityEvent<IBase>
    {
    }

    [Serializable]
    public class GameAction
    {
        /// <summary>
        /// Texts describing the action and its requirement; the callback is a UnityEvent invoked
        /// with the held item.
        /// </summary>
        public string ActionRequiredDescription;
        public string ActionDescription;
        public GameActionEvent Callback;
    }
    
    public class Interacter : MonoBehaviour, IInputHandler
    {
        public IList<GameAction> InteractionActions
        {
            get { return _interactionActions; }
        }

        /// <summary>
        /// Rebuilt on each target entry and cleared on leave. Only the first entry is ever invoked.
        /// </summary>
        private List<GameAction> _interactionActions = new List<GameAction>();

        private IInputController _controller;
        private Raycaster _raycaster;
        
        [SerializeField]
        private GameAction _action;

        private Holder _holder;
        
        private IInteractable _interactable;

        #region Timer
        /// <summary>
        /// True while a hold on Pickup is being timed; _timer holds the seconds held so far.
        /// </summary>
        private bool _time;
        private float _timer;
        #endregion

        public event FloatEventHandler InteractingUpdated;
        protected virtual void OnInteractingUpdated(float value)
        {
            InteractingUpdated?.Invoke(value);
        }

        public event EmptyEventHandler InteractingFinished;
        protected virtual void OnInteractingFinished()
        {
            InteractingFinished?.Invoke();
        }

        public event EmptyEventHandler InteractingFellThrough;
        protected virtual void OnInteractingFellThrough()
        {
            InteractingFellThrough?.Invoke();
        }
        
        public event Action<IBase> GetInteractionActions;
        protected virtual void OnGetInteractionActions(IBase pickupable)
        {
            GetInteractionActions?.Invoke(pickupable);
        }


        public void Initialize(IInputController controller, Raycaster raycaster, Holder holder)
        {
            _controller = controller; 
            _raycaster = raycaster;
            _holder = holder;
            
            _raycaster.EnterObject += Raycaster_EnterObject;
            _raycaster.LeaveObject += Raycaster_LeaveObject;
        }

        private void OnDestroy()
        {
            _raycaster.EnterObject -= Raycaster_EnterObject;
            _raycaster.LeaveObject -= Raycaster_LeaveObject;

            // Clears every subscriber so no handler still refers to this destroyed component.
            InteractingUpdated = null;
            InteractingFinished = null;
            InteractingFellThrough = null;
            GetInteractionActions = null;
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            OnGetInteractionActions(obj);
            CheckInteraction();
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            _interactionActions.Clear();
            _interactable = null;
        }

        private void CheckInteraction()
        {
            _interactable = _raycaster.CurrentObject as IInteractable;
            if (!_interactable.IsNullOrDestroyed() &&
                _interactable.CanInteract)
            {
                // Appended after listener actions, so this object's action runs only when no
                // listener added one.
                _interactionActions.Add(_action);
            }
        }

        public void CheckInput()
        {
            if (_time)
            {
                // Input control is requested again on each frame of the hold and released once the
                // hold ends.
                _controller.TakeControl(this);
                _timer += Time.deltaTime;

                OnInteractingUpdated(_timer);
                
                // Ends the hold after 0.35 s or on key release. Example: releasing at 0.2 s falls
                // through to pickup, while holding to 0.4 s runs the first action.
                if (_timer > 0.35f || !CInput.GetKey("Pickup"))
                {
                    _controller.ReleaseControl();
                    
                    _time = false;
                    if (_timer < 0.35f)
                    {
                        OnInteractingFellThrough();
                        OnInteractingFinished();
                    }
                    else
                    {
                        if (_interactionActions.Count > 0)
                        {
                            _interactionActions[0]?.Callback?.Invoke(_holder.CurrentObject);
                        }
                        OnInteractingFinished();
                    }
                }
            }
            else if (CInput.GetKeyDown("Pickup"))
            {
                // With no actions, the press falls through immediately, with no timing and no
                // finished event.
                if (_interactionActions.Count > 0)
                {
                    _timer = 0;
                    _time = true;
                }
                else
                {
                    OnInteractingFellThrough();
                }
            }
        }

        public void DoInteraction(IBase obj = null)
        {
            if (!_interactable.IsNullOrDestroyed())
            {
                // Forwards to the interactable found on entry; it is null after leaving the
                // target.
                _interactable.Interact_(obj);
            }
        }
    }
}
