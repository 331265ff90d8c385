/*
 * Common contract for crafting objects: the Unity GameObject and Transform, a settable parent
 * transform, a crafting type, damage support, and Destroy and Parent actions.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IBase : ISaveablePrefab
    {
        GameObject gameObject { get; }
        Transform transform { get; }
        Transform TransformParent { get; set; }

        CraftingType CType { get; }
        bool CanParent { get; set; }
        bool IsDamageable { get; }

        void Damage(float damage);
        void Destroy();
        void Parent();
    }
}
