using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// One crafting or building recipe, read from an entry of the CraftingCombinations or
    /// BuildingCombinations text asset:
    /// { "Name": "Campfire", "Description": "...", "Category": "NONE", "Tier": 0, "IsExtension": false,
    ///   "PrefabAssetName": "Prefabs/...", "SpriteAssetPath": "Icons/...",
    ///   "Types": [ { "IType": "STICK", "MType": "NONE" }, ... ] }
    /// Name and Types are required, the rest default to empty, NONE, 0 and false (CraftingCombinations
    /// logs a recipe without a PrefabAssetName); enum values are written by name. An extension recipe
    /// lists the object it extends first.
    /// </summary>
    public class ConstructionCombination
    {
        #region Properties

        public string Name { get; set; }
        public string Description { get; set; }
        public Category Category { get; set; }
        public int Tier { get; set; }
        public bool IsExtension { get; set; }
        public List<CraftingType> Types { get; private set; } = new List<CraftingType>();

        public string PrefabAssetName { get; set; }
        public string SpriteAssetPath { get; set; }

        /// <summary>
        /// Set by CraftingCombinations from PrefabAssetName and SpriteAssetPath.
        /// </summary>
        public GameObject Prefab { get; set; }
        public Sprite Sprite { get; set; }

        /// <summary>
        /// Whether the crafter can make this recipe now; set by the crafting dialogue.
        /// </summary>
        public bool Valid { get; set; }

        #endregion

        #region Methods

        public void Load(JObject data)
        {
            Name = data.GetField("Name").GetValue<string>();

            JObject field = data.GetField("PrefabAssetName");
            PrefabAssetName = field ? field.GetValue<string>() : string.Empty;
            field = data.GetField("Description");
            Description = field ? field.GetValue<string>() : string.Empty;
            field = data.GetField("SpriteAssetPath");
            SpriteAssetPath = field ? field.GetValue<string>() : string.Empty;
            field = data.GetField("Category");
            Category = field ? field.Deserialize<Category>() : Category.NONE;
            field = data.GetField("Tier");
            Tier = field ? field.GetValue<int>() : 0;
            field = data.GetField("IsExtension");
            IsExtension = field ? field.GetValue<bool>() : false;

            Types.Clear();
            foreach (JObject typeData in data.GetField("Types").Children)
            {
                CraftingType type = new CraftingType();
                field = typeData.GetField("IType");
                type.IType = field ? field.Deserialize<InteractiveObjectType>() : InteractiveObjectType.NONE;
                field = typeData.GetField("MType");
                type.MType = field ? field.Deserialize<MaterialType>() : MaterialType.NONE;
                Types.Add(type);
            }
        }

        #endregion
    }
}
