/*
 * Scene-wide pool for terrain imposters and their renderable proxies, reached through the Instance
 * that Awake sets. Getting or popping reuses a pooled object when one is available and otherwise
 * instantiates the prefab. Releasing parents the object under its container and pushes it back
 * onto the pool. Each frame the stipple and loading distances are published as global shader
 * floats.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
    public class TerrainImposterManager : MonoBehaviour
    {
        #region Constants

        public const float STIPPLE_DISTANCE = 60f;
        public const float LOADING_DISTANCE = 249f;
        #endregion

        #region Statics

        public static TerrainImposterManager Instance;

        #endregion

        #region Fields

        [SerializeField] private Transform      _inactiveContainer;
        [SerializeField] private Transform      _renderableProxyPoolContainer;
        [SerializeField] private TerrainImposter _imposterPrefab;
        [SerializeField] private RenderableProxy _renderableProxyPrefab;

        private Stack<TerrainImposter>          _imposterPool = new Stack<TerrainImposter>();
        private Stack<RenderableProxy>          _rendererPool = new Stack<RenderableProxy>();

        private bool _created;
        private bool _pooled;
        #endregion

        #region Methods

        void Awake()
        {
            Instance = this;
        }
        
        public RenderableProxy GetRendererableProxy(RenderableObject renderable)
        {
            RenderableProxy proxy = null;
            if (_rendererPool.Count > 0)
            {
                proxy = _rendererPool.Pop();
            }
            else
            {
                proxy = Instantiate(_renderableProxyPrefab);
                // Only newly instantiated proxies are set to the imposter layer; pooled ones keep
                // the layer they already have.
                proxy.gameObject.layer = LodImposterManager.Instance.imposterLayer;
            }

            // Each proxy takes the source's mesh and materials every time it is handed out,
            // replacing whatever it showed before.
            proxy.MeshFilter.sharedMesh = renderable.MeshFilter.sharedMesh;
            proxy.MeshRenderer.sharedMaterials = renderable.MeshRenderer.sharedMaterials;

            return proxy;
        }

        public void ReleaseRendererableProxy(RenderableProxy proxy)
        {
            proxy.transform.SetParent(_renderableProxyPoolContainer);
            _rendererPool.Push(proxy);
        }
        
        public TerrainImposter PopImposter()
        {
            TerrainImposter imposter= null;
            if (_imposterPool.Count > 0)
            {
                imposter = _imposterPool.Pop();
            }
            else
            {
                imposter = Instantiate(_imposterPrefab);
            }
            return imposter;
        }

        public void PushImposter( TerrainImposter imposter )
        {
            imposter.transform.SetParent(_inactiveContainer);
            // Pushing an imposter also releases all of its proxies into the proxy pool.
            imposter.Pool();
            _imposterPool.Push(imposter);
        }
        #endregion

        void Update()
        {
            Shader.SetGlobalFloat("_StippleDistance", STIPPLE_DISTANCE);
            Shader.SetGlobalFloat("_LoadingDistance", LOADING_DISTANCE);
        }
    }   
}
