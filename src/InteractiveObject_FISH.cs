/*
 * Makes a fish object that can be skinned and killed. While alive it swims under its fish AI
 * component, and it only takes damage while that component is set. Killing it, whether by holding
 * it or by a destroy request, stops the AI and the animator, lets it be dragged and picked up, and
 * moves it into the world's save container. Save and Load store and restore the alive flag with
 * the skinning data, so a dead fish stays dead after loading and keeps its skinning progress.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Crafting;
using Prinelix;
using FullInspector;

public class InteractiveObject_FISH : InteractiveObject, ISkinnable, INeedSkills, IKillable
{

	[PREFAB_PROCESSOR_GetComponent]
	[SerializeField] Prinelix.AI.Fish _fish;
	[PREFAB_PROCESSOR_GetComponent]
	[SerializeField] Animator _animator;

	bool _isAlive = true;

	[InspectorHeader("Skinning")]

	[SerializeField] SkinningMeatType _meatType;
	public SkinningMeatType MeatType
	{
		get { return _meatType; }
	}

	[SerializeField] SkillType _skillRequired;
	public SkillType SkillRequired
	{
		get { return _skillRequired; }
	}

	public bool IsAlive
	{
		get { return _isAlive; }
	}

	public bool CanSkin
	{
		// Skinning is allowed only once the fish is dead, and the setter ignores any assigned
		// value.
		get { return !_isAlive; }
		set { }
	}

	[SerializeField] int _quantity;
	public int Quantity
	{
		get { return _quantity; }
	}

	public int Skinned
	{
		get;
		set;
	}

	public int FailedAttempts
	{
		get;
		set;
	}

	/// <summary>
	/// Picking the fish up always kills it and removes its animator first, so a held fish never
	/// keeps swimming; the base hold logic runs last.
	/// </summary>
	public override void Hold(bool holding)
	{
		if (_fish)
		{
			Kill();
		}
		if (_animator)
		{
			Animation anim = _animator.GetComponent<Animation>();
			if (anim)
			{
				anim.Stop();
			}

			_animator.Destroy();
		}

		base.Hold(holding);
	}

	public override void Damage(float damage)
	{
		if (_fish != null)
		{
			base.Damage(damage);
		}
	}

	/// <summary>
	/// The first destroy request on a live fish only kills it, and only a later call on the dead
	/// fish reaches the base destroy.
	/// </summary>
	public override void Destroy()
	{
		if (IsAlive)
		{
			Kill();
		}
		else
		{
			base.Destroy();
		}
	}

	public void Kill()
	{
		_isAlive = false;
		if (_fish)
		{
			_fish.Kill();
		}

		_animator.SetFloat("Speed", 0f);
		_animator.SetBool("Caught", true);

		CanDrag = true;
		CanPickUp = true;
		IsDamageable = false;

		// Clearing the parent before setting TransformParent takes the dead fish out of its
		// current hierarchy and into the save container, so it is saved with the dynamic objects.
		transform.parent = null;
		TransformParent = StrandedWorld.Instance.SaveDynamicContainer;
		Parent();
	}

	public override void EnablePhysics()
	{
		this.CheckRigidbody();

		base.EnablePhysics();
	}

	public override JObject Save()
	{
		JObject json = base.Save();
		json.AddField("IsAlive", _isAlive);

		JObject skinningData = this.SaveSkinnable();
		json.AddField("Skinnable", skinningData);

		return json;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		JObject isAliveData = data.GetField("IsAlive");
		if (isAliveData)
		{
			_isAlive = isAliveData.GetValue<bool>();
		}

		// Load repeats only the flag changes of Kill and skips the animator and reparenting steps.
		if (!_isAlive)
		{
			_fish.Kill();

			CanDrag = true;
			CanPickUp = true;
			IsDamageable = false;
		}

		this.LoadSkinnable(data);
	}
}
