using UnityEngine;
using Prinelix.Security;
using Prinelix.Utilities;

namespace Prinelix.PostEffects
{	
	/// <summary>
	/// God rays post effect.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class BravaNiaGodRays : MonoBehaviour
	{
		// Color of the rays
		public Color sunColor = Color.white;
		// Number of radial blur passes. 1 - 4.
		public int radialBlurIterations = 2;
		// Blur diffusion.
		public float sunShaftBlurRadius = 2.5f;
		// Brightness of the effect
		public float sunShaftIntensity = 1.15f;
		// Maximum radius of the rays around the sun position.
		public float maxRadius = 0.75f;
		// Object from where rays are formed
		public Transform raySource;
		
		// Shader we want to use.
		private Shader _shader;
		// Material based on the shader.
		private Material _material;
		// Cached camera for speedyness.
		private Camera _camera;
		
		/// <summary>
		/// Grab all the data.
		/// </summary>
		private void Start() 
		{
			this._camera = GetComponent<Camera>();
			this._shader = Shader.Find( "BravaNia/Post Effects/God Rays" );

			// Disabling stops OnRenderImage, so the passes never run with a null material.
			if (!this._shader)
			{
				Debug.Log( "BravaNia God Rays:: Could not find god rays shader. Disabled." );
				this.enabled = false;
				return;
			}
			
			this._material = new Material( _shader );
			
			// Apply proper depth testing.
			Cameras.Main.depthTextureMode |= DepthTextureMode.Depth;
		}

		/// <summary>
		/// Memory management.
		/// </summary>
		private void OnDestroy()
		{
			BravaNia.DestroyImmediate(this._material);
		}

		/// <summary>
		/// Cast and blend god rays in this post processing step.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// Take the color from the sun light.
			this.sunColor = Atmosphere.Instance.SunIlluminary.Light.color;
			
			// Convert the world to viewport position.
			Vector3 v = (this.raySource ? this._camera.WorldToViewportPoint(this.raySource.position) : Vector3.one * .5f);
			
			// Create the temporary buffers.
			RenderTexture lrColorB;
			// Full-size buffers requested every frame; each has a matching ReleaseTemporary at the
			// end.
			RenderTexture rt = RenderTexture.GetTemporary(source.width, source.height, 0);
			lrColorB = RenderTexture.GetTemporary(source.width, source.height, 0);
			// This radius is only for pass 2 below and is replaced before the blur passes.
			this._material.SetVector("_BlurRadius4", new Vector4(1f, 1f, 0f, 0f) * this.sunShaftBlurRadius);
			// Without a raySource the sun sits at the viewport center, (0.5, 0.5) with z 0.5. The
			// w component carries maxRadius.
			this._material.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, this.maxRadius));
			
			// Set to color mode.
			Graphics.Blit(source, rt, this._material, 2);
			// Clamped each frame, so an inspector value outside 1-4 is written back as 1 or 4.
			this.radialBlurIterations = Mathf.Clamp(this.radialBlurIterations, 1, 4);
			
			// Blur the ray positions along an axis.
			float blurRadius = sunShaftBlurRadius * (1.0f/768.0f);
			
			// Set the vector for the blurring. (Just smudging it).
			this._material.SetVector("_BlurRadius4", new Vector4(blurRadius, blurRadius, 0f, 0f));
			this._material.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, this.maxRadius));

			// Do iterations of the blurring. More == better but more expensive.
			for (int it2 = 0; it2 < this.radialBlurIterations; it2++ )
			{
				// Ping-pongs between rt and lrColorB, ending each iteration in rt, which the final
				// pass reads as _ColorBuffer.
				Graphics.Blit(rt, lrColorB, this._material, 1);

				// Radii grow with each blur. With the default 2.5 and two iterations, the four
				// blurs use 2.5/768 = 0.0033, then 0.0195, 0.039 and 0.0586.
				blurRadius = this.sunShaftBlurRadius * ((it2 * 2f + 1f)*6.0f) / 768.0f;
				this._material.SetVector("_BlurRadius4", new Vector4(blurRadius, blurRadius, 0f, 0f) );

				Graphics.Blit(lrColorB, rt, this._material, 1);

				blurRadius = this.sunShaftBlurRadius * ((it2 * 2f + 2f)*6.0f) / 768.0f;
				this._material.SetVector("_BlurRadius4", new Vector4(blurRadius, blurRadius, 0f, 0f) );
			}

			// Done, now set the sun color and blend onto the destination image.
			if (v.z >= 0f)
			{
				// Viewport z is the distance in front of the camera. A source behind it (z < 0)
				// gets a zero color below, so no rays show.
				this._material.SetVector("_SunColor", new Vector4(this.sunColor.r, this.sunColor.g, this.sunColor.b, this.sunColor.a) *
				                                      this.sunShaftIntensity);
			}

			else
			{
				this._material.SetVector("_SunColor", Vector4.zero);
			}
			
			this._material.SetTexture("_ColorBuffer", rt);
			Graphics.Blit(source, destination, this._material, 0);

			RenderTexture.ReleaseTemporary(rt);
			RenderTexture.ReleaseTemporary(lrColorB);
		}
	}
}
