/*
 * Picks and instantiates at most one loot prefab for a container type, using a random generator
 * that StrandedWorld builds from the container's position and seedChange. An inspector-set table
 * maps each container type to a list of items with percentage-like weights.
 */
using UnityEngine;

public class LootContainerManager : Singleton<LootContainerManager>
{
	[SerializeField]
	private Slot[] _slotType;
	public Slot[] slotType
	{
		get
		{
			return _slotType;
		}
	}

	public GameObject SpawnLoot(Containers type, Vector3 containerPos, int seedChange)
	{
		// This creates a new overriding seed based on the world position.
		System.Random rand = Singleton<StrandedWorld>.Instance.GenerateLocalSeed(containerPos, seedChange);

		foreach (Slot i in _slotType)
		{
			if (type == i.container)
			{
				// rand.Next(1000) gives 0–999, and integer division by 10 turns that into a whole
				// number from 0 to 99, so the rarities work as percentages.
				float randomRarity = (rand.Next(1000) / 10);

				float currRarity = 0;
				foreach (SlotItem j in i.items)
				{
					// Cumulative walk: with rarities 30 and 50, a roll of 45 fails 45 < 30, then
					// passes 45 < 80 and picks the second item. A roll at or above the summed
					// rarities falls through, and the method returns null.
					if (randomRarity < (j.rarity + currRarity))
					{
						return (GameObject)Instantiate(j.prefab);
					}

					currRarity += j.rarity;
				}

				break;
			}
		}

		return null;
	}

	public enum Containers
	{
		Locker_Small,
		Locker_Medium,
		Locker_Large,
		Hardcase,
		Wall_Cabinet,
		Toolbox,
		Console_Small,
		Console_Large
	}

	[System.Serializable]
	public class Slot
	{
		public string Name;
		public Containers container;
		public SlotItem[] items;
	}

	[System.Serializable]
	public class SlotItem
	{
		[HideInInspector]
		public string Name;
		public GameObject prefab;
		public float rarity;
	}
}
