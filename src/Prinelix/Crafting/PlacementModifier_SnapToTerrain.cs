/*
 * Works like the height limit but casts from only 1 unit above the placement. It lifts the
 * placement to 0.1 over the terrain hit and, if _snapRotation is set, turns it 90 percent of the
 * way toward the terrain normal.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapToTerrain : PlacementModifier
    {
        [SerializeField] private bool _snapRotation;

        public override Placement Modify(Placement placement)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(placement.Position + Vector3.up, Vector3.down, out hitInfo, float.PositiveInfinity, (1 << Layers.TERRAIN)))
            {
                Vector3 position = placement.Position;
                position.y = hitInfo.point.y + 0.1f;
                placement.Position = position;
                // The tilt is measured from this modifier's own up axis, not from the placement's
                // rotation.
                if (_snapRotation)
                    placement.Rotation = Quaternion.Lerp(placement.Rotation,
                        Quaternion.FromToRotation(transform.up, hitInfo.normal) * placement.Rotation, 0.9f);
            }
            return placement;
        }
    }
}
