// The player's prefabs of Prefabs/Prefabs: the life raft and the starting items, built from the game's components.
using System;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace Host
{
    public static class GamePrefabs
    {
        public const string LifeRaft = "Prefabs/StrandedObjects/Other/LIFE_RAFT", Lighter = "Prefabs/StrandedObjects/Tools/LIGHTER",
            FlareGun = "Prefabs/StrandedObjects/Tools/FLARE_GUN", Banana = "Prefabs/StrandedObjects/Food/BANANA",
            WaterBottle = "Prefabs/StrandedObjects/Food/WATER_BOTTLE", SmallMeat = "Prefabs/StrandedObjects/Food/MEAT_SMALL",
            Bed = "Prefabs/StrandedObjects/Building/BED";

        public static void Register()
        {
            Register(LifeRaft, BuildLifeRaft);
            Register(Lighter, BuildLighter);
            Register(Bed, BuildBed);
            Register(FlareGun, BuildFlareGun);
            Register(Banana, () => Food("Banana", InteractiveObjectType.FOOD_BANANA, 105, 10, 1, "_spoilable", true));
            Register(WaterBottle, () => Food("Water Bottle", InteractiveObjectType.FOOD_WATER_BOTTLE, 0, 450, 3));
            Register(SmallMeat, () => Food("Raw Meat", InteractiveObjectType.FOOD_MEAT_SMALL, 200, 0, 1, "_cook", true));
        }

        // The prefab's id in Prefabs/Prefabs, as the asset keeps it.
        public static void Register(string path, Func<GameObject> build)
        {
            Engine.RegisterPrefab(path, () => { GameObject go = build(); go.GetComponent<SaveablePrefab>().PrefabId = path.Substring(path.LastIndexOf('/') + 1); return go; });
        }

        static GameObject BuildLifeRaft()
        {
            GameObject go = Body("Life Raft", new Vector3(2f, 0.4f, 2f));
            RaftLedge(go, 0.2f, 2f);
            // Its engine moves it on the water, which holds it up.
            Rigidbody body = go.GetComponent<Rigidbody>();
            body.isKinematic = body.useGravity = false;
            body.drag = 1f;
            // The player stands on the raft's top (0.2) at the player's centre height (0.9).
            Transform seat = Scene.Child(go, "OperatingPosition").transform;
            seat.localPosition = new Vector3(0f, 1.1f, 0f);
            Scene.Add<VehicleMovement>(go, "_operatingPosition", seat,
                "_handle", Scene.Child(go, "Handle").transform, "_rudder", Scene.Child(go, "Rudder").transform, "_powerCurve", new AnimationCurve { keys = new[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) } });
            return Item<InteractiveObject_LIFERAFT>(go, InteractiveObjectType.BUILDING_RAFT, "_isInteractive", true, "_invincible", true);
        }

        static GameObject BuildBed()
        {
            GameObject go = Body("Bed", new Vector3(2f, 0.4f, 1f));
            go.layer = Layers.CONSTRUCTIONS;
            GameObject ghost = Scene.Child(go, "Ghost", false);
            ghost.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            ghost.AddComponent<MeshRenderer>();
            return Item<ConstructionObject_BED>(go, InteractiveObjectType.NONE, "_isInteractive", true, "_ghostObject", ghost,
                "_ghostColliders", Scene.Child(go, "GhostColliders", false));
        }

        static GameObject BuildLighter()
        {
            GameObject go = Body("Lighter", new Vector3(0.04f, 0.08f, 0.02f));
            go.AddComponent<Light>().enabled = false;
            Item<InteractiveObject_LIGHTER>(go, InteractiveObjectType.TOOLS_LIGHTER, "_canPickup", true, "_canUse", true, "_canUseOnObjects", true, "_singleUse", true,
                "_lid", Scene.Child(go, "Lid").transform, "_particles", Scene.Child(go, "Flame", false).transform,
                "_light", go.GetComponent<Light>(), "_description", "A lighter to start fires.");
            return go;
        }

        static GameObject BuildFlareGun()
        {
            GameObject flare = Body("Flare", new Vector3(0.05f, 0.05f, 0.2f));
            flare.GetComponent<Rigidbody>().isKinematic = false;   // the shot flies and falls
            GameObject go = Body("Flare Gun", new Vector3(0.05f, 0.15f, 0.2f));
            return Item<InteractiveObject_FLAREGUN>(go, InteractiveObjectType.TOOLS_GUN, "_canPickup", true, "_canUse", true,
                "_barrel", Scene.Child(go, "Barrel").transform, "_flareProjectile", flare, "_durabilityPoints", 2f,
                "_description", "Fires a flare into the sky.");
        }

        // Food of so many calories and so much water in so many servings; raw meat cooks in an hour and smokes in six.
        static GameObject Food(string name, InteractiveObjectType type, int calories, int hydration, int servings, params object[] more)
        {
            GameObject go = Body(name, new Vector3(0.1f, 0.1f, 0.2f));
            bool cook = more.Length > 0 && (string)more[0] == "_cook";
            Item<InteractiveObject_FOOD>(go, type, "_canPickup", true, "_canUse", true, "_canDrag", true, "_calories", calories, "_hydration", hydration,
                "_servings", servings, "_classification", InteractiveObjectClassification.Food);
            if (cook) Scene.Add<Smoking>(go, "_smokingHours", 6f).gameObject.AddComponent<Cooking>();
            else Scene.Wire(go.GetComponent<InteractiveObject_FOOD>(), more);
            return Process(go);
        }

        // A prefab's body: a rigidbody, kept still until the game moves it, with a box collider and a renderer, on the
        // interactive objects' layer.
        public static GameObject Body(string name, Vector3 size)
        {
            GameObject go = Engine.CreatePrefab(name);
            go.layer = Layers.INTERACTIVE_OBJECTS;
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>().size = size;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<Selecting>();
            return go;
        }

        public static GameObject Item<T>(GameObject go, InteractiveObjectType type, params object[] fields) where T : InteractiveObject
        {
            T item = Scene.Add<T>(go, fields);
            item.CType = new CraftingType { IType = type };
            item.DisplayName = go.name;
            return Process(go);
        }

        // What the project's prefab processor does in the editor: fills the fields marked PREFAB_PROCESSOR_* from the
        // object's own components.
        public static GameObject Process(GameObject go)
        {
            foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>(true))
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        string look = f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentAttribute)) ? "GetComponent"
                            : f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentsAttribute)) ? "GetComponents"
                            : f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentInChildrenAttribute)) ? "GetComponentInChildren"
                            : f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentsInChildrenAttribute)) ? "GetComponentsInChildren"
                            : f.IsDefined(typeof(PREFAB_PROCESSOR_GetComponentInParent)) ? "GetComponentInParent" : null;
                        if (look == null) continue;
                        MethodInfo m = Array.Find(typeof(GameObject).GetMethods(), x => x.Name == look && x.IsGenericMethod);
                        Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                        object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { true };
                        f.SetValue(c, m.MakeGenericMethod(e).Invoke(c.gameObject, args));
                    }
            return go;
        }

        // A raft's ledge, which a floating swimmer at its edge climbs with Jump: a trigger as wide as the raft, from its deck
        // (top) 1.5 down into the water at any tide, on the layer that rays pass through. Its land position is in its middle,
        // under the reach of a player who stands on the deck; ClimbLedge moves it to the edge.
        public static void RaftLedge(GameObject raft, float top, float width)
        {
            GameObject go = Scene.Child(raft, "Ledge");
            go.layer = Layers.IGNORE_RAYCAST;
            go.transform.localPosition = new Vector3(0f, top - 0.75f, 0f);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(width, 1.5f, width);
            Scene.Add<Player_Ledge>(go, "LandPos", Scene.Child(go, "LandPos").transform, "IsRaft", true);
        }
    }
}
