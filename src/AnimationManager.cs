/*
 * Maps pairs of interaction types to animation clips set up in the inspector. An outer list of
 * combos is keyed by a primary type and holds an idle clip plus an inner list keyed by a secondary
 * type. A lookup finds the primary combo, then the secondary entry, and falls back to the NONE
 * entry; a miss is logged and yields null.
 */
using Prinelix.Crafting;
using Smooth.Algebraic;
using Smooth.Slinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimationManager : Singleton<AnimationManager>
{
    [SerializeField]
    [HideInInspector]
    private List<AnimationCombo> _combos = new List<AnimationCombo>();
    public List<AnimationCombo> Combos { get { return _combos; } }

    public AnimationClip GetAnimation(InteractiveObjectType primary, InteractiveObjectType secondary)
    {
        // Only the first combo with a matching primary type is used; later duplicates are never
        // reached.
        var combo = _combos.Slinq().FirstOrDefault(c => c.Type == primary);

        if (combo != null)
        {
            var typeCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == secondary);

            // An entry with no clip counts as a miss, so the search moves on to the NONE entry.
            if (typeCombo != null && typeCombo.Value != null)
                return typeCombo.Value;

            // Example: primary A with secondary B, where B has no entry or no clip, returns the
            // clip of A's NONE entry.
            typeCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == InteractiveObjectType.NONE);

            if (typeCombo != null && typeCombo.Value != null)
                return typeCombo.Value;
        }

        Debug.LogError("AnimationManager::GetAnimation(): No animation combo found for [" + primary + "] [" + secondary + "]");
        return null;
    }

    public AnimationClip GetIdleAnimation(InteractiveObjectType primary)
    {
        var combo = _combos.Slinq().FirstOrDefault(c => c.Type == primary);

        // There is no fallback here: a missing combo and an unset idle clip both log and return
        // null.
        if (combo != null && combo.IdleAnimation != null)
            return combo.IdleAnimation;

        Debug.LogError("AnimationManager::GetIdleAnimation(): No idle animation found for [" + primary + "]");
        return null;
    }

    [Serializable]
    public class AnimationCombo
    {
        [SerializeField]
        private InteractiveObjectType _type;

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }

        [SerializeField]
        private string _typeId;

        public string TypeId { get { return _typeId; } set { _typeId = value; } }

        [SerializeField]
        private AnimationClip _idleAnimation;

        public AnimationClip IdleAnimation { get { return _idleAnimation; } set { _idleAnimation = value; } }

        /// <summary>
        /// A newly created combo starts with one NONE entry, which gives GetAnimation its fallback
        /// slot.
        /// </summary>
        [SerializeField]
        private List<AnimationTypeCombo> _combos = new List<AnimationTypeCombo>()
        {
            new AnimationTypeCombo()
            {
                Type = InteractiveObjectType.NONE,
                TypeId = InteractiveObjectType.NONE.ToString()
            }
        };

        public List<AnimationTypeCombo> Combos { get { return _combos; } set { _combos = value; } }
    }

    [Serializable]
    public class AnimationTypeCombo
    {
        [SerializeField]
        private InteractiveObjectType _type;

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }

        [SerializeField]
        private string _typeId;

        public string TypeId { get { return _typeId; } set { _typeId = value; } }

        [SerializeField]
        private AnimationClip _value;

        public AnimationClip Value { get { return _value; } set { _value = value; } }
    }

}
