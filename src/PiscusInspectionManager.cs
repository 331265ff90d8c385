/*
 * Sends every registered creature of a requested type to inspect a point near a given position.
 */
using UnityEngine;
using System.Collections.Generic;


public class PiscusInspectionManager : Singleton<PiscusInspectionManager>
{
	public List<Piscus_Creature> piscuses = new List<Piscus_Creature>();
	
	public enum PiscusType
	{
		ALL,
		SHARK_TIGER,
		SHARK_WHITE,
		SHARK_REEF,
		MARLIN
	}
	
	public void TriggerPiscus(Vector3 _position, PiscusType[] pType)
	{
		int _range = 5;
		piscuses.RemoveAll(item => item == null);
		foreach ( Piscus_Creature newP in piscuses )
		{
			if(newP != null)
			{
				foreach(PiscusType pPType in pType)
				{
					if(pPType == PiscusType.ALL || pPType == newP.Species)
					{
						// Integer Random.Range excludes its maximum, so each horizontal offset is
						// a whole number from -5 to 4. A creature matched by several entries is
						// sent once per match.
						Vector3 adjustedPosition = _position +
							 new Vector3(Random.Range(-_range,_range), 0f, Random.Range(-_range,_range));
						newP.InspectArea(adjustedPosition);
					}
				}
			}
		}
	}
}
