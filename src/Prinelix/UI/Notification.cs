/*
 * Represents one queued notification, and needs a NotificationView on the same object. Initialize
 * sets the label text and hides the label when showText is false. Show_Sequence waits 0.2 seconds
 * and then 0.5 seconds, 0.7 seconds in all.
 */
using Prinelix.Utilities;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public class Notification : MonoBehaviour
    {
        private NotificationView _view;

        private void Awake()
        {
            _view = GetComponent<NotificationView>();
        }

        public void Initialize(string text, bool showText)
        {
            _view.Label.Text = text;
            _view.Label.gameObject.SetActive(showText);
        }

        public IEnumerator<float> Show_Sequence()
        {
            yield return Timing.WaitForSeconds(0.2f);
            yield return Timing.WaitForSeconds(0.5f);
        }
    }
}
