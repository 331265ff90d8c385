// The bucket and the drinkable coconut of Prefabs/Prefabs: water containers built from the game's components.
using Prinelix.Crafting;
using UnityEngine;
using static Host.GamePrefabs;

namespace Host
{
    /// <summary>
    /// Registers factories for two water items, each keyed by its path constant. Each factory makes
    /// a body with Body and turns it into an item through Item, both from GamePrefabs, passing
    /// name–value pairs for the item component. The bucket holds 750 hydration over 5 servings and
    /// is kept when its servings run out; the coconut holds 300 over 2.
    /// </summary>
    public static class WaterPrefabs
    {
        public const string Bucket = "Prefabs/StrandedObjects/Tools/BUCKET", DrinkableCoconut = "Prefabs/StrandedObjects/Food/COCONUT_DRINKABLE";

        public static void Register()
        {
            Engine.RegisterPrefab(Bucket, () =>
            {
                GameObject go = Body("Bucket", new Vector3(0.3f, 0.35f, 0.3f));
                // GetChild(0) below picks the bucket's first child, which must be FillPoint; a
                // child added ahead of it would become the fill point instead.
                Scene.Child(go, "FillPoint").transform.localPosition = new Vector3(0f, 0.1f, 0f);
                return Item<InteractiveObject_BUCKET>(go, InteractiveObjectType.TOOLS_BUCKET, "_prefabId", "BUCKET", "_canPickup", true, "_canUse", true,
                    "_canDrag", true, "_isInteractive", true, "_destroyOnEmptyServings", false, "_hydration", 750, "_servings", 5, "_classification", InteractiveObjectClassification.Food,
                    "_fillPoint", go.transform.GetChild(0), "_waterPlane", Scene.Child(go, "WaterPlane").transform,
                    "_waterParticles", Scene.Child(go, "Spill").AddComponent<ParticleSystem>());
            });
            Engine.RegisterPrefab(DrinkableCoconut, () => Item<InteractiveObject_FOOD>(Body("Drinkable Coconut", new Vector3(0.15f, 0.15f, 0.15f)),
                InteractiveObjectType.FOOD_COCONUT_DRINKABLE, "_prefabId", "COCONUT_DRINKABLE", "_canPickup", true, "_canUse", true, "_canDrag", true,
                "_hydration", 300, "_servings", 2, "_classification", InteractiveObjectClassification.Food));
        }
    }
}
