using UnityEngine;

namespace Prinelix.PostEffects
{
	/// <summary>
	/// Eagle vision post effect, toggled with a key.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class EagleVision : MonoBehaviour
	{
		/// <summary>
		/// Assigned in the inspector; used only while eagle vision is on.
		/// </summary>
		[SerializeField] private Material _material;
		private bool _eagle;

		/// <summary>
		/// Toggles eagle vision.
		/// </summary>
		private void Update()
		{
			// Toggles on the frame the key goes down, not while it is held.
			if (!Input.GetKeyDown(KeyCode.H))
				return;

			this._eagle = !this._eagle;
		}

		/// <summary>
		/// Post processing step that renders the image through the eagle vision material
		/// while eagle vision is on.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// When off, the frame is still copied so the destination receives it.
			if(!this._eagle)
			{
				Graphics.Blit(source, destination);
				return;
			}

			Graphics.Blit(source, destination, this._material);
		}
	}
}
