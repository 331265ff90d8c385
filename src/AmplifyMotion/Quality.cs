/*
 * Declares object kinds with None as the zero default, and four quality levels.
 */
using UnityEngine;

namespace AmplifyMotion
{
	public enum ObjectType
	{
		None,
		Solid,
		Skinned,
		Cloth,
		Particle
	}

	public enum Quality
	{
		Mobile,
		Standard,
		Standard_SM3,
		SoftEdge_SM3,
	}
}
