/*
 * Supplies the notification prefab and the container that new notifications are parented under,
 * plus a read-only Visible flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class NotificationsView : MonoBehaviour
    {
        private bool _visible;

        [SerializeField]
        private GameObject _notificationsPanel;

        public Notification NotificationPrefab;
        public Transform NotificationContainer;

        public bool Visible
        {
            get { return _visible; }
        }
    }
}
