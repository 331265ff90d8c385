using UnityEngine;
using Prinelix;

/// <summary>
/// The body of a shark or other piscus. Hits that leave it alive go to its creature brain, which
/// takes the health off and reacts (flee, turn on the player); a killing hit destroys it.
/// </summary>
public class InteractiveObject_PISCUS : InteractiveObject
{
	[PREFAB_PROCESSOR_GetComponent]
	[SerializeField] Piscus_Creature _creature;

	public override void Damage(float damage)
	{
		if (HealthPoints - damage > 0f)
		{
			_creature.ApplyDamage(true, damage);
		}
		else
		{
			base.Damage(damage);
		}
	}
}
