// Stand-in for UnityEngine's Camera (engine is absent): settings kept and real perspective math from the transform and the screen size; nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0 }

    public class Camera : Behaviour
    {
        private static Camera _main;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public DepthTextureMode depthTextureMode;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture;
        [NonSerialized] private Shader _replacementShader;
        [NonSerialized] private List<KeyValuePair<CameraEvent, CommandBuffer>> _commandBuffers;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                if (_main && _main.isActiveAndEnabled && _main.CompareTag("MainCamera")) return _main;
                _main = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera")) return _main = camera;
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture ? targetTexture.height : Screen.height; } }

        // Width over height of the target.
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        private float TanHalfFov { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

        // Camera space as in OpenGL: x right, y up, looking down -z.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Vector3 p = transform.position, r = transform.right, u = transform.up, f = transform.forward;
                return Rows(new Vector4(r.x, r.y, r.z, -Vector3.Dot(r, p)), new Vector4(u.x, u.y, u.z, -Vector3.Dot(u, p)),
                    new Vector4(-f.x, -f.y, -f.z, Vector3.Dot(f, p)), new Vector4(0f, 0f, 0f, 1f));
            }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get
            {
                Vector3 p = transform.position, r = transform.right, u = transform.up, f = transform.forward;
                return Rows(new Vector4(r.x, u.x, -f.x, p.x), new Vector4(r.y, u.y, -f.y, p.y),
                    new Vector4(r.z, u.z, -f.z, p.z), new Vector4(0f, 0f, 0f, 1f));
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                float f = 1f / TanHalfFov, n = nearClipPlane, far = farClipPlane;
                return Rows(new Vector4(f / aspect, 0f, 0f, 0f), new Vector4(0f, f, 0f, 0f),
                    new Vector4(0f, 0f, (far + n) / (n - far), 2f * far * n / (n - far)), new Vector4(0f, 0f, -1f, 0f));
            }
        }

        private static Matrix4x4 Rows(Vector4 r0, Vector4 r1, Vector4 r2, Vector4 r3)
        {
            Matrix4x4 m = Matrix4x4.identity;
            m.SetRow(0, r0);
            m.SetRow(1, r1);
            m.SetRow(2, r2);
            m.SetRow(3, r3);
            return m;
        }

        // A viewport point (0..1) as a direction in the camera's local space with z = 1.
        private Vector3 LocalDirection(float vx, float vy)
        {
            float t = TanHalfFov;
            return new Vector3((vx * 2f - 1f) * t * aspect, (vy * 2f - 1f) * t, 1f);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 local = LocalDirection(position.x, position.y);
            Vector3 world = transform.rotation * local;
            return new Ray(transform.position + world * nearClipPlane, world);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = LocalDirection(position.x / pixelWidth, position.y / pixelHeight) * position.z;
            return transform.position + transform.rotation * local;
        }

        // x, y in 0..1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z, t = TanHalfFov;
            return new Vector3((local.x / (z * t * aspect) + 1f) * 0.5f, (local.y / (z * t) + 1f) * 0.5f, local.z);
        }

        // Takes the other camera's settings, transform and layer, as Unity does.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            cullingMask = other.cullingMask;
            depthTextureMode = other.depthTextureMode;
            renderingPath = other.renderingPath;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// The replacement tag is ignored and the shader is only stored, unlike Unity, which uses
        /// the tag to pick which subshader replaces each object's shader when rendering.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { _replacementShader = shader; }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (_commandBuffers == null) _commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();
            // Buffers are only collected and never run, unlike Unity, which executes each buffer
            // at its camera event.
            _commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which renders the camera's view into its target
        /// once.
        /// </summary>
        public void Render() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BuiltinRenderTextureType { CameraTarget = 2 }

    public enum CameraEvent { BeforeReflections = 21 }

    public enum ShadowCastingMode { Off = 0, On = 1 }

    public struct RenderTargetIdentifier
    {
        private readonly BuiltinRenderTextureType _type;
        private readonly Texture _texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { _type = type; _texture = null; }
        public RenderTargetIdentifier(Texture texture) { _type = 0; _texture = texture; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(Texture texture) { return new RenderTargetIdentifier(texture); }
    }

    // Commands are accepted and dropped: nothing renders.
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { }

        public void Dispose() { }
    }
}
