/*
 * Exposes one read-only float, Now, as the time an implementer supplies.
 */
using UnityEngine;

namespace Ceto
{
	public interface IOceanTime
	{

		float Now{get;}

	}
}
