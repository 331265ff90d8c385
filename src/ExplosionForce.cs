/*
 * Fires one explosion when the object starts: it shakes the camera, then pushes every Rigidbody
 * found on a collider inside the radius.
 */
using UnityEngine;

public class ExplosionForce : MonoBehaviour {
    [SerializeField]
    private float explosionRadius = 5;
    [SerializeField]
    private float explosionPower = 10;
    [SerializeField]
    private float explosionDamage = 100;
    [SerializeField]
    private float explosionTimeout = 2;

    [SerializeField]
    private float shakeDuration = 0.5f;
    [SerializeField]
    private float shakeMagnitude = 0.05f;

    void Start()
    {
        Singleton<CameraMovement>.Instance.ShakeCamera(shakeDuration, shakeMagnitude);
        Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius);
        foreach(Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            if (rb)
            {
                // A Rigidbody with several colliders in range is pushed once per collider. The
                // upwards modifier of 3 lifts the objects.
                rb.AddExplosionForce(explosionPower, transform.position, explosionRadius, 3f);
            }
        }
    }

}
