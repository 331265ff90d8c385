using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// Stands in for a group of renderers seen from far off. While its controller has it active,
    /// the renderers are hidden and a camera-facing quad (the Proxy) carrying a snapshot of them is
    /// shown beyond maxDistance. The snapshot is retaken when the view has turned by more than
    /// angleTolerance degrees, moved by more than distanceTolerance, or the texture was invalidated.
    /// </summary>
    public class Imposter : MonoBehaviour
    {
        #region Fields

        public int      maxTextureSize      = 256;
        public float    maxDistance         = 0f;
        public float    angleTolerance      = 15f;
        public float    distanceTolerance   = 30f;

        private IImposterController     _controller;
        private ImposterProxy           _proxy;
        private bool                    _active;
        #endregion

        #region Properties

        public ImposterProxy Proxy
        {
            get
            {
                if (_proxy == null) _proxy = new ImposterProxy(transform);
                return _proxy;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Follows the controller's imposter events; a pooled imposter leaves its previous controller.
        /// </summary>
        public void Initialize(IImposterController controller)
        {
            if (_controller != null)
            {
                _controller.ActivateImposter -= Activate;
                _controller.DeactivateImposter -= Deactivate;
            }

            _controller = controller;
            _controller.ActivateImposter += Activate;
            _controller.DeactivateImposter += Deactivate;
        }

        protected virtual List<Renderer> GetRenderers()
        {
            var renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
            renderers.Remove(Proxy.quad);
            return renderers;
        }

        void Activate()
        {
            _active = true;

            var renderers = GetRenderers();
            for (int i = 0; i < renderers.Count; ++i)
                renderers[i].enabled = false;

            Proxy.InvalidateTexture();
        }

        void Deactivate()
        {
            _active = false;
            Proxy.quad.enabled = false;
        }

        void LateUpdate()
        {
            var camera = Camera.main;
            if (!_active || !camera) return;

            var toImposter = transform.position - camera.transform.position;
            var distance = toImposter.magnitude;

            Proxy.quad.enabled = distance > maxDistance;
            if (!Proxy.quad.enabled || distance <= 0f) return;

            var direction = toImposter / distance;
            Proxy.quad.transform.rotation = Quaternion.LookRotation(direction);

            if (!Proxy.TextureValid
                || Vector3.Angle(direction, Proxy.ViewDirection) > angleTolerance
                || Mathf.Abs(distance - Proxy.ViewDistance) > distanceTolerance)
            {
                Proxy.Snapshot(direction, distance);
            }
        }

        void OnDestroy()
        {
            if (_controller != null)
            {
                _controller.ActivateImposter -= Activate;
                _controller.DeactivateImposter -= Deactivate;
            }
        }
        #endregion
    }
}
