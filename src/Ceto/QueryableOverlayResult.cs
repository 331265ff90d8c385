/*
 * Groups a WaveOverlay with two float coordinates, u and v.
 */
using UnityEngine;

namespace Ceto
{
	public struct QueryableOverlayResult
	{
		public WaveOverlay overlay;
		public float u;
		public float v;
	}
}
