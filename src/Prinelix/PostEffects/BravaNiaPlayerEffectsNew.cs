using UnityEngine;

namespace Prinelix.PostEffects
{
	/// <summary>
	/// This class holds effects that depend on the player's health.
	/// It is attached to the camera and passes the player's health
	/// to the effect material each frame.
	/// </summary>
	[RequireComponent(typeof (Camera))]
	public class BravaNiaPlayerEffectsNew : MonoBehaviour
	{
		// Our camera shader.
		[SerializeField] private Material _material;
		
		/// <summary>
		/// Apply the effect each frame.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destination"></param>
		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// Doubled, clamped, then floored: 0.2 gives 0.5, 0.4 gives 0.8, 0.5 or more gives 1,
			// so _Health stays within 0.5-1.
			this._material.SetFloat("_Health", Mathf.Max(Mathf.Clamp01(PlayerStatistics.Instance.HealthPercent * 2f), 0.5f));
			Graphics.Blit(source, destination, this._material);
		}
	}
}
