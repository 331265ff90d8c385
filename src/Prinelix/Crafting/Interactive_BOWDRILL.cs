/*
 * ConstructionObject subtype adding no members; all behaviour comes from the base class.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Interactive_BOWDRILL : ConstructionObject
	{
	}
}
