/*
 * Wraps a LandCrab as an interactive object that can be damaged while alive and, once killed,
 * becomes a draggable, pick-up-able carcass that can be skinned. Destroy on a live crab kills it
 * instead of removing it, so a second Destroy is needed to reach the base behaviour. Save and Load
 * add the alive flag and skinning data to the base data.
 */
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_CRAB : InteractiveObject, IKillable, ISkinnable
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private LandCrab _crab;

		[SerializeField]
		[FullInspector.InspectorHeader( "Skinning" )]
		private SkinningMeatType _meatType;

		[SerializeField]
		private SkillType _skillRequired;

		[SerializeField]
		private int _quantity;

		public SkinningMeatType MeatType
		{
			get { return _meatType; }
		}

		public SkillType SkillRequired
		{
			get { return _skillRequired; }
		}

		private bool _isAlive = true;

		public bool IsAlive
		{
			get { return _isAlive; }
		}

		/// <summary>
		/// Derived only from death; the setter ignores assignments.
		/// </summary>
		public bool CanSkin
		{
			get { return !_isAlive; }
			set { }
		}

		public int Quantity
		{
			get { return _quantity; }
		}

		public int Skinned { get; set; }

		public int FailedAttempts { get; set; }

		/// <summary>
		/// Sets the crab's Death clip to play once, then plays it if the crab is dead before running the base Start.
		/// </summary>
		protected override void Start()
		{
			Animation crabAnim = _crab.anim;
			crabAnim["Death"].wrapMode = WrapMode.Once;

			if ( !_isAlive )
				crabAnim.Play("Death");

			base.Start();
		}

		public override void Damage( float damage )
		{
			// Ignored once _crab is missing or destroyed, using Unity's null check.
			if ( null != _crab )
				base.Damage(damage);
		}

		public override void Destroy()
		{
			if ( IsAlive )
			{
				Kill();
			}
			else
				base.Destroy();
		}

		public void Kill()
		{
			_isAlive = false;

			if ( _crab )
				_crab.Kill();
			
			CanDrag = true;
			CanPickUp = true;
			IsDamageable = false;
			
			// Clears the parent before choosing the StrandedWorld container and calling Parent.
			transform.parent = null;
			TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
			Parent();
		}

		public override void EnablePhysics()
		{
			this.CheckRigidbody();

			base.EnablePhysics();
		}

		public override JObject Save()
		{
			var data = base.Save();

			data.AddField("IsAlive", _isAlive);

			var skinningData = this.SaveSkinnable();
			data.AddField("Skinnable", skinningData);

			return data;
		}

		public override void Load( JObject data )
		{
			base.Load(data);

			var aliveObj = data.GetField("IsAlive");
			// If the field is absent, the crab stays alive.
			if ( aliveObj )
				_isAlive = aliveObj.GetValue<bool>();

			// Applies the same flags as Kill but keeps the current parent, and calls _crab.Kill
			// without a null check.
			if ( !_isAlive )
			{
				_crab.Kill();

				CanDrag = true;
				CanPickUp = true;
				IsDamageable = false;
			}

			this.LoadSkinnable(data);
		}
	}
}
