using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// A pooled mesh holder that copies one RenderableObject's mesh and materials under a terrain
    /// imposter.
    /// </summary>
    public class RenderableProxy : MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField] private MeshFilter     _meshFilter;
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField] private MeshRenderer   _meshRenderer;

        public MeshFilter MeshFilter { get { return _meshFilter; } }
        public MeshRenderer MeshRenderer { get { return _meshRenderer; } }
    }
}
