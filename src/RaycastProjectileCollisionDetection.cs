/*
 * Detects a projectile hit with one plain raycast along the ray, up to the distance.
 */
using UnityEngine;

public class RaycastProjectileCollisionDetection : IProjectileCollisionDetection {

    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask) {
        return Physics.Raycast(ray, out hitInfo, distance, layermask);
    }
}
