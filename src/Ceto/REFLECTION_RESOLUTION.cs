/*
 * Lists three reflection resolutions, FULL, HALF and QUARTER, numbered 0 to 2.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Ceto
{
	public enum REFLECTION_RESOLUTION
	{
		FULL,
		HALF,
		QUARTER
	}

}
