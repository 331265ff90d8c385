/*
 * Imposter built from pooled renderable proxies. Pool returns each proxy to the manager's pool,
 * empties the list and invalidates the proxy texture. The renderers it reports are the proxies'
 * mesh renderers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinelix.Rendering
{
    public class TerrainImposter : Imposter
    {
        #region Fields
        private List<RenderableProxy>       _rendererableProxies = new List<RenderableProxy>();
        #endregion

        #region Properties

        public List<RenderableProxy> RenderableProxies { get { return _rendererableProxies; } set { _rendererableProxies = value; } }
        #endregion

        #region Methods

        public void Pool()
        {
            for (int i = 0; i < _rendererableProxies.Count; ++i)
            {
                TerrainImposterManager.Instance.ReleaseRendererableProxy(_rendererableProxies[i]);
            }

            // The list is cleared after release so the same proxies are not handed back twice.
            _rendererableProxies.Clear();
            Proxy.InvalidateTexture();
        }

        protected override List<Renderer> GetRenderers()
        {
            return _rendererableProxies.Select(p => (Renderer)p.MeshRenderer).ToList();
        }
        #endregion
    }
}
