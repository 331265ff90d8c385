/*
 * After a 4 s wait, pushes each collider within 15 units that has a Rigidbody, using an explosion
 * force of 150 and an upward modifier of 3.
 */
using UnityEngine;
using System.Collections;

public class Whale_TailForce : MonoBehaviour
{
    public IEnumerator DiveForce()
    {
        yield return new WaitForSeconds(4);
        float explosionRadius = 15f;
        float explosionPower = 150f;

        Vector3 explosionPosition = transform.position;

        Collider[] colliders = Physics.OverlapSphere(explosionPosition, explosionRadius);

        foreach (Collider hit in colliders)
        {
            Rigidbody rigidbody = hit.GetComponent<Rigidbody>();

            if (rigidbody)
            {
                rigidbody.AddExplosionForce(explosionPower, explosionPosition, explosionRadius, 3.0f);
            }
        }
    }
}
