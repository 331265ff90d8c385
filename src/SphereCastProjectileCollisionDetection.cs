/*
 * Sweeps a sphere of _radius along the ray, shortened by the radius: distance 1 and radius 0.2
 * sweep 0.8.
 */
using UnityEngine;

public class SphereCastProjectileCollisionDetection : IProjectileCollisionDetection {
    [SerializeField]
    float _radius;

    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask) {
        return Physics.SphereCast(ray, _radius, out hitInfo, distance - _radius, layermask);
    }
}
