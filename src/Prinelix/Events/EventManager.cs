using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Events {
    /// <summary>
    /// Typed event hub: listeners register per event class, and raising goes only to listeners of
    /// that exact class.
    /// </summary>
    public class EventManager : MonoBehaviour{
        public delegate void EventDelegate<T>(T e) where T : IEvent;
        delegate void EventDelegate(IEvent e);
        private Dictionary <Type, EventDelegate> delegates = new Dictionary <Type, EventDelegate>();
        private Dictionary <Delegate, EventDelegate> delegateLookup = new Dictionary <Delegate, EventDelegate>();
        private static EventManager _Instance;

        public static EventManager Instance {
            get {
                // Falls back to any instance in the scene, then creates a "~EventManager" object
                // if none exists.
                if (!_Instance) {
                    _Instance = FindObjectOfType <EventManager>();

                    if (!_Instance) {
                        _Instance = new GameObject ("~EventManager").AddComponent <EventManager>();
                    }
                }

                return _Instance;
            }
        }

        public static void AddListener<T>(EventDelegate<T> del) where T : IEvent {
            Instance.AddListener_<T>(del);
        }

        public static void RemoveListener<T>(EventDelegate<T> del) where T : IEvent {
            Instance.RemoveListener_<T>(del);
        }

        public static void RaiseEvent<T>(T e) where T : IEvent {
            if (Instance)
                Instance.RaiseEvent_<T>(e);
        }

        void Awake() {
            //Keep only one instance of this object alive
            if (_Instance != null && _Instance != this) {
                // Removes the whole duplicate object, not just this component.
                Destroy(gameObject);
                return;
            }
        }

        private void AddListener_<T>(EventDelegate<T> del) where T : IEvent {
            //Make sure we aren't adding a repetitive listener
            if (delegateLookup.ContainsKey(del)) {
                // Delegates compare by target and method, so adding the same method twice is
                // ignored.
                return;
            }

            //Wrap event delegate in a lambda to remove type from signature and add to delegateLookup table
            EventDelegate internalDelegate = (e) => del((T)e);
            delegateLookup[del] = internalDelegate;

            //Add event delegate to table based on event type key
            EventDelegate tempDel;
            if (delegates.TryGetValue(typeof(T), out tempDel)) {
                // The combined delegate must be stored back, because delegates are immutable and
                // += makes a new one.
                delegates[typeof(T)] = tempDel += internalDelegate;
            }
            else {
                delegates[typeof(T)] = internalDelegate;
            }
        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public void RemoveListener_<T>(EventDelegate<T> del) where T : IEvent {
            EventDelegate internalDelegate;
            //If event delegate exists remove it from the lookup table
            if (delegateLookup.TryGetValue(del, out internalDelegate)) {
                EventDelegate tempDel;

                //If event delegate exists remove it from the event delegates table
                if (delegates.TryGetValue(typeof(T), out tempDel)) {
                    //Remove the reference
                    tempDel -= internalDelegate;

                    //Remove the key from the table if there are no more references
                    if (tempDel == null)
                        delegates.Remove(typeof(T));
                    else
                        delegates[typeof(T)] = tempDel;
                }

                delegateLookup.Remove(del);
            }
        }

        private void RaiseEvent_<T>(T e) where T : IEvent {
            EventDelegate del;
            //Invoke fired event to all methods of subscribed delegate
            if (delegates.TryGetValue(e.GetType(), out del)) {
                del(e);
            }
        }
    }
}
