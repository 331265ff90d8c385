/*
 * Copies the main camera's target through a shader, before reflections are rendered, into a
 * half-resolution texture that holds a single half-float channel. That texture is published as a
 * global shader texture for other shaders to sample.
 */
using UnityEngine;

public class EmissionBufferBlit : MonoBehaviour {
	[SerializeField]
	private Shader _copyEmissionShader;

	private Material _copyMaterial;
	private UnityEngine.Rendering.CommandBuffer _commandBuffer;

	private RenderTexture _emissionTexture;

	void Start () {
		_copyMaterial 	= new Material(_copyEmissionShader);
		_commandBuffer 	= new UnityEngine.Rendering.CommandBuffer();
		_commandBuffer.name = "EmissionBlit";

		// For example, a 1920x1080 camera gives a 960x540 texture.
		_emissionTexture = new RenderTexture(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0, RenderTextureFormat.RHalf);
		_emissionTexture.anisoLevel 	= 0;
		_emissionTexture.useMipMap 		= false;

		_commandBuffer.Blit((UnityEngine.Rendering.RenderTargetIdentifier)UnityEngine.Rendering.BuiltinRenderTextureType.CameraTarget, _emissionTexture, _copyMaterial);

		Shader.SetGlobalTexture("Prinelix_EmissionTexture", _emissionTexture);
		// The command buffer goes on Camera.main, which need not be the object this component sits
		// on.
		Camera.main.AddCommandBuffer(UnityEngine.Rendering.CameraEvent.BeforeReflections, _commandBuffer);
	}

	void OnDestroy () {
		Object.DestroyImmediate(_emissionTexture);
		Object.DestroyImmediate(_copyMaterial);
	}

	void Update () {
		// Recreates the texture whenever its GPU resource has been lost.
		if (!_emissionTexture.IsCreated()) {
			_emissionTexture.Create();
		}
	}
}
