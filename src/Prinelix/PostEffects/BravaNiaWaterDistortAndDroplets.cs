using System;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.PostEffects
{
	/// <summary>
	/// This distortion effect renders the screen through the water
	/// distortion and droplets shader.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class BravaNiaWaterDistortAndDroplets : MonoBehaviour
	{
		// Our distortion shader.
		private Shader _shader; 

		// Material for our shader.
		private Material _material;

		/// <summary>
		/// Handles the 'awake' phase and creates the material for the shader.
		/// </summary>
		private void Awake()
		{
			// Shader.Find only finds shaders included in the build.
			this._shader = Shader.Find( "BravaNia/Post Effects/Water Distort and Droplets" );

			// Disabling stops OnRenderImage, so Blit is never handed a null material.
			if (!this._shader)
			{
				Debug.LogError("BravaNia Water Distortion:: Error finding water distortion shader.", this);
				this.enabled = false;
				return;
			}

			// Owned by this component and destroyed with it in OnDestroy.
			this._material = new Material( _shader );
		}

		/// <summary>
		/// Memory management.
		/// </summary>
		private void OnDestroy()
		{
			BravaNia.DestroyImmediate(this._material);
		}

		/// <summary>
		/// Renders the source image through our distortion material.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		private void OnRenderImage( RenderTexture source, RenderTexture destination )
		{
			Graphics.Blit( source, destination, this._material );
		}
	}
}
