/*
 * Static registry of crafting and building combinations read from JSON text assets in Resources.
 * The static constructor creates both lists and calls Initialize, which loads each list once; the
 * two Load methods can be called again to reload a list. LoadCombinations clears the list and adds
 * one combination per child of the JSON root. It then resolves each combination's prefab and,
 * where a path is given, its sprite from Resources, logging an error for each asset it cannot
 * find.
 */
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public static class CraftingCombinations
    {
        #region Constants
        #endregion

        #region Statics
        #endregion

        #region Fields
        /// <summary>
        /// This is set only after both lists are loaded, so a second Initialize call returns at
        /// once.
        /// </summary>
        private static bool                                _initialized;

        private static List<ConstructionCombination>       _craftingCombinations;
        private static List<ConstructionCombination>       _buildingCombinations;
        #endregion

        #region Properties

        /// <summary>
        /// These return the live lists, and a reload clears and refills the same instances.
        /// </summary>
        public static IList<ConstructionCombination> CraftingCombos { get { return _craftingCombinations; } }
        public static IList<ConstructionCombination> BuildingCombinations { get { return _buildingCombinations; } }
        #endregion

        #region C-Tor

        static CraftingCombinations()
        {
            _craftingCombinations = new List<ConstructionCombination>();
            _buildingCombinations = new List<ConstructionCombination>();

            Initialize();
        }
        #endregion

        #region Methods

        public static void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            LoadCraftingCombinations();
            LoadBuildingCombinations();
            
            _initialized = true;
        }

        #region Loading

        public static void LoadCraftingCombinations()
        {
            LoadCombinations("CraftingCombinations", _craftingCombinations);
        }

        public static void LoadBuildingCombinations()
        {
            LoadCombinations("BuildingCombinations", _buildingCombinations);
        }

        public static void LoadCombinations(string path, List<ConstructionCombination> combinations)
        {
            // The list is emptied first, so a missing or empty asset leaves it empty rather than
            // keeping old entries.
            combinations.Clear();

                TextAsset textAsset = Resources.Load<TextAsset>(path);
                if (textAsset)
                {
                    JObject json = new JObject(textAsset.ToString());

                    if (!json.IsNull())
                    {
                        foreach (JObject data in json.Children)
                        {
                            ConstructionCombination combination = new ConstructionCombination();
                            combination.Load(data);

                            combinations.Add(combination);
                        }
                    }
                    else
                    {
                        Debug.LogError("CraftingCombinations:: Combination data was empty");
                    }
                }
                else
                {
                    Debug.LogError("CraftingCombinations:: Error finding combination.");
                }

            // A combination whose prefab cannot be found stays in the list with no Prefab set;
            // only an error is logged.
            foreach (ConstructionCombination combination in combinations)
            {
                if (!string.IsNullOrEmpty(combination.PrefabAssetName))
                {
                    GameObject prefab = Resources.Load<GameObject>(combination.PrefabAssetName);
                    if (prefab)
                    {
                        combination.Prefab = prefab;
                    }
                    else
                    {
                        Debug.LogError("CraftingCombinations::LoadCombinationPrefabs:: Prefab could not be found for [" + combination.Name + "]");
                    }
                }
                else
                {
                    Debug.LogError("CraftingCombinations: No prefab asset path saved for combination [" + combination.Name + "]");
                }
            }
            foreach (ConstructionCombination combination in combinations)
            {
                // A missing sprite path is allowed and not logged, unlike a missing prefab path.
                if (!string.IsNullOrEmpty(combination.SpriteAssetPath))
                {
                    Sprite sprite = Resources.Load<Sprite>(combination.SpriteAssetPath);
                    if (sprite)
                    {
                        combination.Sprite = sprite;
                    }
                    else
                    {
                        Debug.LogError("CraftingCombinations::LoadCombinationPrefabs:: Sprite could not be found for [" + combination.Name + "]");
                    }
                }
            }
        }
        #endregion Loading

        #endregion Methods
    }
}
