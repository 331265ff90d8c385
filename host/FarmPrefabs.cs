// Farming: the crops' fruit, which are also their seeds, and in level 2 the farming manager with each crop's plant (growth stages, dead stage, fruit spot).
using System.Collections.Generic;
using Prinelix.Crafting;
using UnityEngine;
using static Host.GamePrefabs;

namespace Host
{
    public static class FarmPrefabs
    {
        const string Food = "Prefabs/StrandedObjects/Food/";
        static readonly (PlantType plant, string id, string name, InteractiveObjectType type, int calories, int hydration, float days)[] Crops = {
            (PlantType.Kura, "KURA", "Kura Fruit", InteractiveObjectType.FOOD_KURA, 50, 150, 4f),
            (PlantType.Quwawa, "QUWAWA", "Quwawa Fruit", InteractiveObjectType.FOOD_GUAVA, 100, 50, 6f),
            (PlantType.Potato, "POTATO", "Potato", InteractiveObjectType.FOOD_POTATO, 200, 0, 3f) };

        public static void Register()
        {
            foreach (var c in Crops)
                Engine.RegisterPrefab(Food + c.id, () =>
                {
                    GameObject go = Item<InteractiveObject_FOOD>(Body(c.name, new Vector3(0.2f, 0.2f, 0.2f)), c.type, "_prefabId", c.id, "_canPickup", true, "_canUse", true, "_canDrag", true,
                        "_calories", c.calories, "_hydration", c.hydration, "_servings", 1, "_classification", InteractiveObjectClassification.Food, "_spoilable", true);
                    Scene.Add<Plantable>(go, "_plantType", c.plant);
                    return go;
                });
        }

        public static void Rig()
        {
            GameObject go = Scene.Create("FarmingManager");
            var data = new Dictionary<PlantType, PlantData>();
            foreach (var c in Crops)
                data[c.plant] = new PlantData { HarvestTime = c.days, PlantPrefab = Plant(c.id), HarvestedPrefab = Resources.Load<GameObject>(Food + c.id) };
            // The pool is inactive: a pooled plant is out of sight until a plot takes it.
            Scene.Add<FarmingManager>(go, "_pooledPlantsParent", Scene.Child(go, "Pool", false).transform, "_plantData", data);
            go.SetActive(true);
        }

        // Five growth stages (one a quarter of the growth time), the dead stage and the spot where the fruit hangs.
        static GameObject Plant(string id)
        {
            GameObject go = Engine.CreatePrefab(id + "_PLANT");
            var stages = new GameObject[5];
            for (int i = 0; i < stages.Length; i++) stages[i] = Scene.Child(go, "Stage" + i, false);
            Transform fruit = Scene.Child(go, "Fruit").transform;
            fruit.localPosition = new Vector3(0f, 0.5f, 0f);
            Scene.Add<Plant>(go, "_plantStages", stages, "_deadStage", Scene.Child(go, "Dead", false), "_fruitPositions", new[] { fruit });
            return go;
        }
    }
}
