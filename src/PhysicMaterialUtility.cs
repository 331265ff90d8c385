/*
 * Turns material name strings into the PhysicMaterial enum and decides how each material reacts to
 * penetration: THROUGH, STICK or BREAK. The string overload of GetPenetration classifies the name
 * first and then defers to the enum overload.
 */
using UnityEngine;

public static class PhysicMaterialUtility
{
	public const string WOOD = "Wood";
	public const string ROCK = "Rock";
	public const string METAL = "Metal";
	public const string FLESH = "Flesh";
	public const string LEAVES = "Leaves";
	public const string FEATHERS = "Feathers";

	public static PhysicMaterial GetPhysicMaterialType(string name)
	{
		// Matching is exact and case-sensitive, so "wood" or a null name falls through to NONE.
		switch(name)
		{
		case LEAVES: return PhysicMaterial.LEAVES;
		case WOOD: return PhysicMaterial.WOOD;
		case ROCK: return PhysicMaterial.ROCK;
		case METAL: return PhysicMaterial.METAL;
		case FLESH: return PhysicMaterial.FLESH;
		case FEATHERS: return PhysicMaterial.FEATHERS;
		default: return PhysicMaterial.NONE;
		}
	}

	public static PhysicMaterialPenetration GetPenetration(string name)
	{
		PhysicMaterial material = GetPhysicMaterialType(name);
		
		return GetPenetration(material);
	}

	public static PhysicMaterialPenetration GetPenetration(PhysicMaterial material)
	{
		switch(material)
		{
		case PhysicMaterial.LEAVES: return PhysicMaterialPenetration.THROUGH;
		case PhysicMaterial.WOOD: return PhysicMaterialPenetration.STICK;
		case PhysicMaterial.ROCK: return PhysicMaterialPenetration.BREAK;
		case PhysicMaterial.METAL: return PhysicMaterialPenetration.BREAK;
		case PhysicMaterial.FLESH: return PhysicMaterialPenetration.STICK;
		case PhysicMaterial.FEATHERS: return PhysicMaterialPenetration.STICK;
		// NONE and any unlisted value stick, so an unknown material name behaves like wood or
		// flesh.
		default: return PhysicMaterialPenetration.STICK;
		}
	}
}
