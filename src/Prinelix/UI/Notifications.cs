using Prinelix.Events;
using Prinelix.Utilities;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
    /// <summary>
    /// Shows queued notifications one at a time, in the order they were added.
    /// </summary>
    public class Notifications : MonoBehaviour
    {
        List<Notification> _notifications = new List<Notification>();

        private NotificationsView _view;
        private bool _notifying;
        private bool _showText;

        private void Awake()
        {
            _view = GetComponent<NotificationsView>();
        }

        private void Start()
        {
            _showText = true;

            // Options changes.
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        }

        private void OnDestroy()
        {
            // Options changes.
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        }

        private void EventManager_OptionsApplied(OptionsAppliedEvent e)
        {
            LoadOptions();
        }
        /// <summary>
        /// Always turns text back on; the options event carries no setting it reads.
        /// </summary>
        private void LoadOptions()
        {
            _showText = true;
            Debug.Log("Notifications::LoadOptions:: Loaded options.");
        }

        /// <summary>
        /// The notification is created and parented right away; only its turn in the queue waits.
        /// </summary>
        public void NewNotification(string text)
        {
            var notification = CreateNotification();
            notification.Initialize(text, _showText);
            _notifications.Add(notification);

            Notify();
        }

        /// <summary>
        /// The flag keeps a second sequence from starting while one is already working through the
        /// queue.
        /// </summary>
        void Notify()
        {
            if (!_notifying) // if not being processed yet
            {
                Timing.RunCoroutine(Notify_Sequence());
            }
            // else it is being processed by another sequence so no need to process
        }

        /// <summary>
        /// Items added while this runs are picked up by the same loop, since Count is checked again
        /// each pass.
        /// </summary>
        IEnumerator<float> Notify_Sequence()
        {
            _notifying = true;

            // this while loop only keeps going as long as there are still notifications in the queue
            while (_notifications.Count > 0)
            {
                // grab the 1st one and show it on screen
                var notification = _notifications.First();
                var currentNotification = Timing.RunCoroutine(notification.Show_Sequence());
                yield return Timing.WaitUntilDone(currentNotification);

                // Removed only after it has finished showing, so First() keeps pointing at the
                // active item until then.
                _notifications.Remove(notification); // remove it from the list
                Destroy(notification.gameObject);
            }
            // Shown notifications are removed from the list and their GameObjects are
            // destroyed here.
            _notifying = false;
        }

        private Notification CreateNotification()
        {
            var notification = Instantiate(_view.NotificationPrefab);
            notification.transform.SetParent(_view.NotificationContainer, false);
            return notification;
        }
    }
}
