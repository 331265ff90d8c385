/*
 * Moves a placement to 0.1 above the terrain found by a downward ray that starts 128 units above
 * it, leaving rotation and x/z alone; with no terrain hit the placement is returned unchanged.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_LimitHeightToTerrain : PlacementModifier
    {
        public override Placement Modify(Placement placement)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(placement.Position + Vector3.up * 128.0f, Vector3.down, out hitInfo, float.PositiveInfinity, (1 << Layers.TERRAIN)))
            {
                Vector3 position = placement.Position;
                position.y = hitInfo.point.y + 0.1f;
                placement.Position = position;
            }
            return placement;
        }
    }
}
