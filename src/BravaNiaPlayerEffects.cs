/*
 * Passes the whole camera image through one assigned material each frame with a full-screen blit.
 */
using UnityEngine;

public class BravaNiaPlayerEffects : MonoBehaviour
{
    [SerializeField]
    private Material _material;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, _material);
    }
}
