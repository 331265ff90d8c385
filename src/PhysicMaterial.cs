/// <summary>
/// Surface kinds, named after the physic materials of the colliders (see PhysicMaterialUtility).
/// Shadows UnityEngine.PhysicMaterial on purpose.
/// </summary>
public enum PhysicMaterial
{
	NONE,
	LEAVES,
	WOOD,
	ROCK,
	METAL,
	FLESH,
	FEATHERS
}
