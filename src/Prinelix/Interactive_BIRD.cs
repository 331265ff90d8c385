/*
 * Bird object that lives inside a flock until killed, then becomes a carcass that can be dragged,
 * picked up and skinned. The first Destroy call kills it, and only a later call removes it. Save
 * and Load persist the alive flag together with the skinnable state. Loading a dead bird destroys
 * its flock child and restores the carcass flags.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using FullInspector;
using UnityEngine;

namespace Prinelix
{
    public class Interactive_BIRD : InteractiveObject, ISkinnable
    {
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private FlockChild _flockChild;
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponentInChildren]
        private Animation _animation;
        [SerializeField]
        [InspectorHeader("Skinning")]
        private SkinningMeatType _meatType;
        [SerializeField]
        private SkillType _skillRequired;
        [SerializeField]
        private bool _canSkin;
        [SerializeField]
        private int _quantity;
        public SkinningMeatType MeatType { get { return _meatType; } }
        public SkillType SkillRequired { get { return _skillRequired; } }
        /// <summary>
        /// Skinning is allowed exactly when the bird is dead.
        /// </summary>
        public bool CanSkin
        {
            get { return !_isAlive; }
            set { }
        }
        public int Quantity { get { return _quantity; } }
        public int Skinned { get; set; }
        public int FailedAttempts { get; set; }
        private bool _isAlive = true;
        public bool IsAlive
        {
            get { return _isAlive; }
        }
        public override void Damage(float damage)
        {
            // Damage is passed to the base only while a flock child is attached.
            if (_flockChild)
            {
                base.Damage(damage);
            }
        }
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
        /// <summary>
        /// Turns the live bird into a carcass: drag and pickup on, damage off, detached from its
        /// parent, and given the world's dynamic save container as TransformParent before Parent()
        /// is called.
        /// </summary>
        public void Kill()
        {
            _isAlive = false;
            _flockChild?.Kill();
            CanDrag = true;
            CanPickUp = true;
            IsDamageable = false;
            transform.parent = null;
            TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
            Parent();
        }
        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("IsAlive", _isAlive);
            JObject subdata = this.SaveSkinnable();
            data.AddField("Skinnable", subdata);
            return data;
        }
        public override void Load(JObject data)
        {
            base.Load(data);
            JObject target = data.GetField("IsAlive");
            // A missing IsAlive field keeps the default of true, so data without the field loads a
            // live bird.
            if (target)
            {
                _isAlive = target.GetValue<bool>();
            }
            if (!_isAlive)
            {
                _flockChild.Destroy();
                CanDrag = true;
                CanPickUp = true;
                IsDamageable = false;
            }
            this.LoadSkinnable(data);
        }
    }
}
