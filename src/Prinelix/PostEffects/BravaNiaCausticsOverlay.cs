using UnityEngine;
using System;
using Prinelix.Utilities;

namespace Prinelix.PostEffects
{
    /// <summary>
    /// Caustics overlay. This renders the source image through the caustics overlay
    /// material on a quad placed just in front of the camera's near plane.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BravaNiaCausticsOverlay : MonoBehaviour
    {
        // Material used during the post process step.
        private Material _material;

        // The camera whose view the overlay is drawn for.
        private Camera _camera;

        /// <summary>
        /// Cached with the camera; its position and axes place the overlay quad each frame.
        /// </summary>
        private Transform _transform;

        /// <summary>
        /// Caches the camera and transform, and creates the overlay material.
        /// </summary>
        private void Awake()
        {
            this._camera = GetComponent<Camera>();
            this._transform = GetComponent<Transform>();
            // Owned by this component and destroyed in OnDestroy.
            this._material = new Material( Shader.Find( "BravaNia/Post Effects/Caustics Overlay" ) );
        }

        /// <summary>
        /// Memory management.
        /// </summary>
        private void OnDestroy()
        {
            BravaNia.DestroyImmediate(this._material);
        }

        /// <summary>
        /// Convert the camera's frustum to a quad, and just render that in the post processing
        /// cascade.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        void OnRenderImage( RenderTexture source, RenderTexture destination )
        {
            float _nearPlane = _camera.nearClipPlane;
            // Degrees to radians (pi/180), halved: a 60 degree field of view gives 0.5236.
            float halfFOV = .0174532925f * (_camera.fieldOfView) / 2;

            // Since we know we are working with a perspective camera, only
            // take into consideration perspective math.
            float heightAtNear = _nearPlane / Mathf.Cos( halfFOV );
            // near / cos times sin is near * tan(halfFOV), the half height of the view at the near
            // plane: near 0.3 at 60 degrees gives 0.3 * 0.577 = 0.173.
            float heightQuad = Mathf.Sin( halfFOV ) * heightAtNear;

            // Scooch the quad a little further out and larger,
            // since we don't want any clipping.
            Vector3 position = _transform.position + _transform.forward*_nearPlane*1.01f;
            // Half width is half height times aspect. The 1% scale matches the 1% push past the
            // near plane, so the quad still covers the view.
            Vector3 right = _transform.right * _camera.aspect * heightQuad*1.01f;
            Vector3 up = _transform.up * heightQuad*1.01f;

            // GL draws into the active render texture, so the destination must be bound before
            // drawing.
            RenderTexture.active = destination;
            _material.SetTexture( "_MainTex", source );
            
            // PushMatrix and PopMatrix keep this draw from changing the matrices used by later
            // rendering.
            GL.PushMatrix();
            _material.SetPass( 0 );
            GL.Begin( GL.QUADS );

            // Corners run bottom-left, bottom-right, top-right, top-left with matching UVs, so the
            // whole source maps onto the quad.
            GL.TexCoord2( 0, 0 );
            GL.Vertex( position - up - right );

            GL.TexCoord2( 1.0f, 0.0f );
            GL.Vertex( position - up + right );

            GL.TexCoord2( 1.0f, 1.0f );
            GL.Vertex( position + up + right );

            GL.TexCoord2( 0.0f, 1.0f );
            GL.Vertex( position + up - right );

            GL.End();
            GL.PopMatrix();
        }
    }
}
