/*
 * A pit construction that refuses damage while any of its connectors is not valid: one such
 * connector is enough to show a notice and drop the damage, and otherwise the damage passes to the
 * base.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Construction_PIT : Constructing
    {
        #region BaseObject
        public override void Damage(float damage)
        {
            for (int i = 0; i < MyConnectors.Length; i++)
                if (!MyConnectors[i].IsValid)
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2f);
                    return;
                }
            base.Damage(damage);
        }
        #endregion
    }
}
