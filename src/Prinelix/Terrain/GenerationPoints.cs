/*
 * Holds one candidate placement: world position, rotation, whether it is already taken, and a
 * steepness value. All fields are public and mutable.
 */
using UnityEngine;

namespace Prinelix.Terrain
{
	public class GenerationPoints
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public bool Occupied;
		public float steepNess;

		public GenerationPoints(Vector3 pos, Quaternion rot, bool occupied, float steepness)
		{
			Position=pos;
			Rotation=rot;
			Occupied=occupied;
			this.steepNess = steepness;
		}
	}
}
