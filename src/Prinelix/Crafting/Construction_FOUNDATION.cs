/*
 * A ground-level foundation that widens its ProximityDistance by 0.3 and refuses any damage while
 * it carries walls, showing a notice instead. GeometryCenter gives other pieces a point to cast
 * from and falls back to the object's own transform.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FOUNDATION : Constructing
    {
        [SerializeField] private Transform _geometryCenter;
        public Transform GeometryCenter
        {
            get
            {
                // Without an assigned center, the transform itself is cached and used from then
                // on.
                if (!_geometryCenter)
                    _geometryCenter = transform;
                return _geometryCenter;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            ProximityDistance += 0.3f;
        }

        public override void Damage(float damage)
        {
            // Any positive Walls count blocks all damage, and the amount is discarded instead of
            // applied.
            if (Walls > 0)
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports building's above it.", 2f);
            }
            else
                base.Damage(damage);
        }
    }
}
