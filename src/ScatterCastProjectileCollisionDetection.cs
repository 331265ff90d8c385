/*
 * Detects a hit with the given ray and, on a miss, with parallel rays whose origins are shifted
 * randomly within _radius; the first hit found is returned.
 */
using UnityEngine;

public class ScatterCastProjectileCollisionDetection : IProjectileCollisionDetection {
    [SerializeField]
    float _radius;
    [SerializeField]
    float _numberOfRays;

    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask) {
        if (Physics.Raycast(ray, out hitInfo, distance, layermask)) {
            return true;
        }
        else {
            // The count is a float, so 2.5 runs the loop for i 0, 1 and 2.
            for (int i = 0; i < _numberOfRays; i++) {
                Vector3 offset = Random.insideUnitSphere * _radius;
                // Zeroing z keeps offsets in the world XY plane, whatever the ray's direction.
                offset.z = 0;
                if (Physics.Raycast(new Ray(ray.origin + offset, ray.direction), out hitInfo, distance, layermask)) {
                    return true;
                }
            }

            // On a miss hitInfo is left as an empty default.
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
