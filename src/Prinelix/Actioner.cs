/*
 * Keeps a list of actions offered for the currently targeted object and fires their callbacks from
 * key input. Entering an object raises GetActions so subscribers can add entries to Actions, and
 * leaving clears the list. Update runs a press action at once, or for a "Hold" action starts a
 * timer and fires the callback only after 0.25 seconds of holding.
 */
using System;
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
    [Serializable]
    public class ActionerCallback : UnityEvent
    {
    }
    [Serializable]
    public class ActionerAction
    {
        public string Key;
        public string ActionRequired;
        public string ActionDescription;
        public ActionerCallback Callback;
    }
    public class Actioner : MonoBehaviour
    {
        private List<ActionerAction> _actions = new List<ActionerAction>();
        public IList<ActionerAction> Actions { get { return _actions; } }
        public event Action<IPickupable> GetActions;
        protected virtual void OnGetActions(IPickupable pickupable)
        {
            if (GetActions != null) GetActions(pickupable);
        }
        void Raycaster_EnterObject(IPickupable pickupable)
        {
            OnGetActions(pickupable);
        }
        void Raycaster_LeaveObject()
        {
            // This is the only place the list is emptied, so entries added on enter stay until the
            // object is left.
            _actions.Clear();
        }

        private bool _time;
        private float _timer;
        private ActionerCallback _callback;
        void Update()
        {
            if (_time)
            {
                _timer += Time.deltaTime;
                // Holding is measured on the "Pickup" binding, not the action's own key. Released
                // after 0.1 s, the timer is below 0.25 and nothing fires; held past 0.25 s, the
                // callback runs once.
                if (_timer > 0.25f || !CInput.GetKey("Pickup"))
                {
                    _time = false;
                    if (_timer < 0.25f) return;
                    if (_callback != null) _callback.Invoke();
                }
            }
            else
            {
                // Actions are checked in list order, and the first one whose key went down this
                // frame wins.
                foreach (ActionerAction action in _actions)
                {
                    if (CInput.GetKeyDown(action.Key) && action.ActionRequired == "Hold")
                    {
                        _callback = action.Callback;
                        _timer = 0.0f;
                        _time = true;
                        return;
                    }
                    if (CInput.GetKeyDown(action.Key))
                    {
                        if (action.Callback != null) action.Callback.Invoke();
                        return;
                    }
                }
            }
        }
    }
}
