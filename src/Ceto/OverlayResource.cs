/*
 * Declares overlay pass kinds, overlay map sizes and mask modes as three enums numbered from zero.
 */
using UnityEngine;

namespace Ceto
{
	public enum OVERLAY_PASS
	{

		HEIGHT,
		NORMAL,
		FOAM,
		CLIP

	}

	public enum OVERLAY_MAP_SIZE
	{
		DOUBLE,
		FULL_HALF,
		FULL,
		HALF,
		QUARTER
	}

	public enum OVERLAY_MASK_MODE
	{
		WAVES,
		OVERLAY,
		WAVES_AND_OVERLAY,
		WAVES_AND_OVERLAY_BLEND
	}
	
	
}
