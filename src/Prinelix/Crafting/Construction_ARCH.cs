/*
 * An arch panel whose wall collider is switched on only while Place and Destroy run, and which
 * refuses damage while its door connector is occupied.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_ARCH : Construction_PANEL
    {
        [SerializeField]
        private Connector _doorConnector;

        [SerializeField]
        private Collider _wallCollider;

        public override void Place()
        {
            // Enabled around base.Place so the connector refresh there sees the wall shape, then
            // disabled again.
            _wallCollider.enabled = true;
            base.Place();
            _wallCollider.enabled = false;
        }

        public override void Destroy()
        {
            _wallCollider.enabled = true;
            base.Destroy();
        }

        public override void Damage(float damage)
        {
            // An occupied door connector blocks damage and shows a two-second notice instead.
            if (!_doorConnector.IsValid)
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports a door.", 2f);
                return;
            }

            base.Damage(damage);
        }
    }
}
