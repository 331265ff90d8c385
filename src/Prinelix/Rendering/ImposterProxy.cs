using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// The quad an Imposter shows in place of its renderers, and the view its snapshot was taken
    /// from. Nothing is drawn here; the snapshot only records the view.
    /// </summary>
    public class ImposterProxy
    {
        public Renderer quad;

        public bool     TextureValid    { get; private set; }
        public Vector3  ViewDirection   { get; private set; }
        public float    ViewDistance    { get; private set; }

        public ImposterProxy(Transform owner)
        {
            var go = new GameObject("ImposterProxy");
            go.layer = owner.gameObject.layer;
            go.transform.SetParent(owner, false);

            quad = go.AddComponent<MeshRenderer>();
            quad.sharedMaterial = new Material(Shader.Find("Prinelix/Imposter"));
            quad.enabled = false;
        }

        /// <summary>
        /// The next frame the imposter is seen, the snapshot is retaken.
        /// </summary>
        public void InvalidateTexture()
        {
            TextureValid = false;
        }

        public void Snapshot(Vector3 viewDirection, float viewDistance)
        {
            ViewDirection = viewDirection;
            ViewDistance = viewDistance;
            TextureValid = true;
        }
    }
}
