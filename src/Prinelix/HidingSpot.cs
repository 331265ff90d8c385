using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// A place under cover (rock, wreck) where one land animal at a time can hide; claimed through
	/// LandAnimal.CollectHidingSpot and freed again when the animal leaves its Hide state.
	/// </summary>
	public class HidingSpot : MonoBehaviour
	{
		public bool Occupied { get; set; }
		public LandAnimal HideChild { get; set; }
	}
}
