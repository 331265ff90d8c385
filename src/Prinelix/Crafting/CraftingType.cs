using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// What a crafting material is: an object type and a material type. In a recipe a NONE on one
    /// side means that side is not checked.
    /// </summary>
    [Serializable]
    public class CraftingType
    {
        [SerializeField] private InteractiveObjectType _iType;
        [SerializeField] private MaterialType _mType;

        public InteractiveObjectType IType { get { return _iType; } set { _iType = value; } }
        public MaterialType MType { get { return _mType; } set { _mType = value; } }
    }
}
