/*
 * Inspector-serialized component holding a list of Collectable entries, with no behaviour.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Collectables : BaseBehavior
	{
		[SerializeField] List<Collectable> _collectables;	
	}
}
