using UnityEngine;

/// <summary>
/// How a projectile looks ahead for what it hits this step.
/// </summary>
public interface IProjectileCollisionDetection {
    bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask);
}
