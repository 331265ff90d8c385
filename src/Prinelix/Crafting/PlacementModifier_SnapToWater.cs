/*
 * Floats a placement on the ocean when the terrain below it lies deeper than _depth below zero:
 * the height becomes the wave surface plus _offset and a small wobble is added to the rotation.
 * Any other placement passes through unchanged.
 */
using Ceto;
using UnityEngine;

namespace Prinelix.Crafting {
  public class PlacementModifier_SnapToWater : PlacementModifier {
    [SerializeField]
    private float _depth = 0.4f;

    [SerializeField]
    private float _offset = 0.4f;

    public override Placement Modify(Placement placement) {
      RaycastHit hit;

      if (
        !Physics.Raycast(
          new Ray(placement.Position + Vector3.up, Vector3.down),
          out hit,
          Mathf.Infinity,
          1 << Layers.TERRAIN
        )
      ) {
        return placement;
      }

      if (hit.point.y > -_depth) {
        return placement;
      }

      Vector3 position = placement.Position;
      position.y = Ceto.Ocean.Instance.QueryWaves(position.x, position.z) + _offset;

      // Tilt angles of at most 2 degrees about x and z, completing one cycle per second.
      float tx = Mathf.Cos(Time.time * 2 * Mathf.PI) * 2.0f;
      float tz = Mathf.Sin(Time.time * 2 * Mathf.PI) * 2.0f;

      placement.Position = position;
      placement.Rotation = placement.Rotation * Quaternion.Euler(new Vector3(tz, 0, tx));
      return placement;
    }
  }
}
