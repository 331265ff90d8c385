/*
 * Steps are foundations whose ghost is turned to face the aim direction once the base accepts the
 * placement. The turn is made in 90-degree steps relative to the snapped connector, and placement
 * is allowed only if another foundation sits half a unit ahead of the turned ghost.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_STEPS : Construction_FOUNDATION
    {
        #region Constructing
        public override bool Placing(Transform ghost, Ray ray)
        {
            bool placeable = base.Placing(ghost, ray);
            if (placeable)
            {
                Vector3 direction = ray.direction;
                // Flattening the ray keeps the ghost level; a ray pointing down and north gives a
                // pure north facing.
                direction.y = 0.0f;
                direction.Normalize();
                ghost.forward = direction;
                // Parenting to the snapped connector makes the rounding relative to its axes, so a
                // local yaw of 100 rounds to 90 and 140 rounds to 180; the parent is cleared
                // afterwards.
                ghost.parent = SnappedConnector.transform;
                Vector3 rotation = ghost.localRotation.eulerAngles;
                rotation.y = Mathf.Round(rotation.y / 90.0f) * 90.0f;
                ghost.localRotation = Quaternion.Euler(rotation);
                ghost.parent = null;

                // Next, test if anything is in the place it should be going
                List<Construction_FOUNDATION> hits = PrinelixPhysics.GetComponentsInSphere<Construction_FOUNDATION>(ghost.position + ghost.forward * ONE_HALF_UNIT, 0.3f, 1 << Layers.CONSTRUCTIONS);
                // Any foundation within 0.3 of that point is enough, and an empty list rejects the
                // placement.
                placeable = hits.Count > 0;
            }
            return placeable;
        }

        public override void Place()
        {
            base.Place();
        }
        #endregion
    }
}
