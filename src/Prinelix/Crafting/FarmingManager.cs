/*
 * Pools Plant objects per PlantType and serves plant data and harvested fruit prefabs from an
 * inspector-set dictionary. Awake builds six pooled plants for each configured type. CreatePlant
 * pops one, or instantiates a fresh one when the pool is empty, and resets it. DestroyPlant
 * returns a plant to its stack under the pool parent instead of destroying it.
 */
using System.Collections.Generic;
using Prinelix.Events;
using FullInspector;
using UnityEngine;

namespace Prinelix.Crafting {
    public class FarmingManager : BaseBehavior, IPlantDataProvider, IPlantFactory, IFruitFactory {
        private const int PLANT_POOL_SIZE = 6;

        [SerializeField]
        private Transform _pooledPlantsParent;
        [SerializeField]
        private Dictionary<PlantType, PlantData> _plantData;

        private Dictionary<PlantType, Stack<Plant>> _plantStacks = new Dictionary<PlantType, Stack<Plant>>();

        private void Awake() {
            InitializePlantStacks();
        }

        /// <summary>
        /// Every pooled plant is initialized with this manager as its factory, along with its type
        /// and the type's harvest time.
        /// </summary>
        private void InitializePlantStacks() {
            foreach (KeyValuePair<PlantType, PlantData> pair in _plantData) {
                PlantType type = pair.Key;

                if (!_plantStacks.ContainsKey(type)) {
                    _plantStacks.Add(type, new Stack<Plant>());
                }

                for (int i = 0; i < PLANT_POOL_SIZE; i++) {
                    GameObject newPlant = Instantiate(_plantData[type].PlantPrefab);
                    Plant plantComponent = newPlant.GetComponent<Plant>();
                    plantComponent.Initialize(this, type, _plantData[type].HarvestTime);
                    PushPlant(plantComponent);
                }
            }
        }

        #region FACTORIES

        public PlantData RetrieveDataFor(PlantType type) {
            PlantData data;
            // Returns null for a type with no entry, because TryGetValue leaves the out value at
            // its default.
            _plantData.TryGetValue(type, out data);
            return data;
        }

        public GameObject CreateFruit(PlantType type) {
            PlantData data;
            _plantData.TryGetValue(type, out data);

            if (data != null) {
                GameObject instance = Instantiate(data.HarvestedPrefab);

                return instance;
            }

            return null;
        }

        public Plant CreatePlant(PlantType plantType) {
            return PopPlant(plantType);
        }

        public void DestroyPlant(Plant plant) {
            PushPlant(plant);
        }

        private Plant PopPlant(PlantType plantType) {
            Plant p;
            // The stack indexer throws KeyNotFoundException for a type missing from _plantData,
            // since stacks exist only for configured types.
            if (_plantStacks[plantType].Count > 0) {
                p = _plantStacks[plantType].Pop();
            } else {
                GameObject newPlant = Instantiate(_plantData[plantType].PlantPrefab);
                p = newPlant.GetComponent<Plant>();
                p.Initialize(this, plantType, _plantData[plantType].HarvestTime);
            }

            // Reset runs on both reused and newly created plants, so callers always get a plant in
            // its starting state.
            p.Reset();

            return p;
        }

        private void PushPlant(Plant plant) {
            // Reparenting gathers returned plants under one parent. The pool has no upper bound,
            // so returns beyond six simply grow the stack.
            plant.transform.parent = _pooledPlantsParent;
            _plantStacks[plant.PlantType].Push(plant);
        }

        #endregion
    }
}
