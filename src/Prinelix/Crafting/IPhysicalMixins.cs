/*
 * Adds a Rigidbody to an object that lacks one, and removes the object's rigidbody through the
 * project's destroy helper.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class IPhysicalMixins
    {
        #region Methods

        public static void CheckRigidbody(this IPhysical physical)
        {
            if (physical.rigidbody == null)
            {
                physical.gameObject.AddComponent<Rigidbody>();
            }
        }

        public static void RemoveRigidbody(this IPhysical physical)
        {
            BravaNia.Destroy(physical.rigidbody);
        }
        #endregion
    }
}
