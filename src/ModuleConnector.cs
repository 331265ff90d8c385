/*
 * Connection point on a module, carrying tags and a default flag, drawn as an axis gizmo in the
 * editor.
 */
using Prinelix;

using Prinelix.Utilities.Animation;
using UnityEngine;

public class ModuleConnector : MonoBehaviour
{
    public string[] Tags;
    public bool IsDefault;

    void OnDrawGizmos()
    {
        float size = 1f;

        Gizmos.color = Color.blue;
        // Blue shows local forward, red spans local right in both directions, green shows world
        // up, and a yellow sphere marks the point itself.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * size);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position - transform.right * size);
        Gizmos.DrawLine(transform.position, transform.position + transform.right * size);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.up * size);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, .125f);
    }
}
