using UnityEngine;

namespace Prinelix.PostEffects
{
	/// <summary>
	/// This camera is responsible for rendering interactive objects for eagle vision.
	/// 
	/// It works by using a secondary camera that captures those objects in its viewport with a
	/// replacement shader, and exposes the result as a global texture.
	/// </summary>
	public class EagleVisionCamera : MonoBehaviour 
	{
		[SerializeField] private Shader _shader;
		[SerializeField] private RenderTexture _rt;

		/// <summary>
		/// On awake, copy the settings from the main camera onto this camera, so we have a starting point
		/// and can build our settings from there.
		/// </summary>
		private void Awake()
		{
			// Half the screen size, read once here; a later resolution change keeps this size.
			this._rt = new RenderTexture(Screen.width/2, Screen.height/2, 0, RenderTextureFormat.Default );
			Camera camera = GetComponent<Camera>();
			// CopyFrom overwrites every setting, so the overrides below must follow it.
			camera.CopyFrom(Camera.main);
			// Only the interactive objects layer is drawn, through the replacement shader.
			camera.cullingMask = 1 << Layers.INTERACTIVE_OBJECTS;
			camera.depthTextureMode = DepthTextureMode.None;
			camera.renderingPath = RenderingPath.VertexLit;
			camera.SetReplacementShader(this._shader, "");
			camera.targetTexture = this._rt;

			// Shaders read the result through this global name.
			Shader.SetGlobalTexture("Prinelix_EagleVision", camera.targetTexture);
		}
	 
		/// <summary>
		/// Memory management.
		/// </summary>
		private void OnDestroy()
		{
			Prinelix.Utilities.BravaNia.Destroy(this._rt);
		}
	}
}
