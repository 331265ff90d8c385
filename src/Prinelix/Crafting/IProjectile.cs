/*
 * Projectile contract exposing movement, a proxy, settable health points, and Pierce and Reset
 * calls.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IProjectile
    {
        ProjectileMovement ProjectileMovement { get; }
        BaseObjectProxy Proxy { get; }

        float HealthPoints { get; set; }

        void Pierce(Transform transform);
        void Reset();
    }
}
