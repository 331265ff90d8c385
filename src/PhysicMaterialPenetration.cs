/// <summary>
/// What a projectile does on hitting a surface: sticks in, breaks, or passes through.
/// </summary>
public enum PhysicMaterialPenetration
{
	STICK,
	BREAK,
	THROUGH
}
