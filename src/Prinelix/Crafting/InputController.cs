using System.Collections.Generic;
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// The player's interaction input. On Start it finds the handlers (on this object or its
    /// children, else anywhere in the scene), initializes them, and from then on polls them every
    /// frame, the Raycaster first. While a handler has control only that handler is polled, and
    /// while game input is frozen (FreezeGameInputEvent) none is.
    /// </summary>
    public class InputController : MonoBehaviour, IInputController
    {
        #region Fields

        private List<IInputHandler> _handlers = new List<IInputHandler>();
        private IInputHandler _controllingHandler;
        private Raycaster _raycaster;
        private bool _frozen;

        #endregion

        #region Unity Methods

        private void Start()
        {
            _raycaster = Find<Raycaster>();
            Selecter selecter = Find<Selecter>();
            Interacter interacter = Find<Interacter>();
            Holder holder = Find<Holder>();
            User user = Find<User>();
            Dragger dragger = Find<Dragger>();
            InventoryHotkeys hotkeys = Find<InventoryHotkeys>();
            FireLighter fireLighter = Find<FireLighter>();
            Skinner skinner = Find<Skinner>();

            if (!_raycaster)
            {
                Debug.LogError("InputController::Start:: No Raycaster found; input is not polled.");
                enabled = false;
                return;
            }

            _raycaster.Initialize(this);
            if (selecter) selecter.Initialize(this, _raycaster);
            if (interacter) interacter.Initialize(this, _raycaster, holder);
            if (holder && interacter) holder.Initialize(this, _raycaster, interacter);
            if (user) user.Initialize(this, _raycaster, holder);
            if (dragger) dragger.Initialize(this, _raycaster);
            if (fireLighter && interacter) fireLighter.Initialize(this, _raycaster, interacter, holder);
            if (skinner && interacter) skinner.Initialize(this, _raycaster, interacter);

            MonoBehaviour[] handlers = { _raycaster, selecter, interacter, holder, user, dragger, hotkeys, fireLighter, skinner };
            for (int i = 0; i < handlers.Length; i++)
            {
                if (handlers[i])
                    _handlers.Add((IInputHandler)handlers[i]);
            }

            EventManager.AddListener<FreezeGameInputEvent>(EventManager_FreezeGameInput);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<FreezeGameInputEvent>(EventManager_FreezeGameInput);
        }

        private void Update()
        {
            if (_frozen)
                return;

            if (_controllingHandler != null)
            {
                if (IsActive(_controllingHandler))
                {
                    _controllingHandler.CheckInput();
                    return;
                }

                // A handler destroyed or disabled while in control gives control back.
                _controllingHandler = null;
            }

            for (int i = 0; i < _handlers.Count; i++)
            {
                if (!IsActive(_handlers[i]))
                    continue;

                _handlers[i].CheckInput();

                // A handler that took control this frame is the last one to see the input.
                if (_controllingHandler != null)
                    break;
            }
        }

        #endregion

        #region IInputController

        public void TakeControl(IInputHandler handler)
        {
            _controllingHandler = handler;
        }

        public void ReleaseControl()
        {
            _controllingHandler = null;
        }

        #endregion

        #region Methods

        private T Find<T>() where T : Component
        {
            T component = GetComponentInChildren<T>(true);
            return component ? component : FindObjectOfType<T>();
        }

        private static bool IsActive(IInputHandler handler)
        {
            Behaviour behaviour = handler as Behaviour;
            return behaviour && behaviour.isActiveAndEnabled;
        }

        private void EventManager_FreezeGameInput(FreezeGameInputEvent e)
        {
            // The last event wins (the watch raises a freeze every frame it is shown). Freezing
            // leaves the looked-at object, so its highlight and actions go until input comes back.
            if (e.Freeze && !_frozen)
            {
                _raycaster.Reset();
            }
            _frozen = e.Freeze;
        }

        #endregion
    }
}
