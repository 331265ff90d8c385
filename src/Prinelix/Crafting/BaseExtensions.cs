using UnityEngine;

namespace Prinelix.Crafting
{
    public static class BaseExtensions
    {
        #region Methods

        /// <summary>
        /// Objects on the projectile layer keep their layer, but their children are still visited
        /// and changed.
        /// </summary>
        public static void SetLayerRecursively(this Transform transform, int layer)
        {
            if (transform.gameObject.layer != Layers.PROJECTILES)
            {
                transform.gameObject.layer = layer;
            }

            foreach (Transform child in transform)
            {
                SetLayerRecursively(child, layer);
            }
        }
        #endregion
    }
}
