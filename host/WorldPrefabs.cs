// The objects that the world generates and scatters (palms, rocks, plants, crabs, containers, wrecks, scenery).
using System.Collections.Generic;
using LE_LevelEditor.Core;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Rendering;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Static table of the resource paths of the world's generated objects, with the factories that
    /// build each one. Each factory builds an object through Item, Log or Scenery, then sets its
    /// component fields by name through Scene.Add and Scene.Wire. Some factories load other entries
    /// by path when they run: the palm loads Coconut, the wreck loads Crate, and the rock and plant
    /// load GatherPrefabs entries. WorldRig loads the same paths for its rules and systems.
    /// </summary>
    public static class WorldPrefabs
    {
        /// <summary>
        /// These strings are used both as registration keys and as Resources.Load paths, here and
        /// in WorldRig, so renaming one changes every lookup.
        /// </summary>
        public const string Palm = "Prefabs/StrandedObjects/Trees/PALM_TREE", PalmLog = "Prefabs/StrandedObjects/Trees/PALM_LOG",
            PalmTop = "Prefabs/StrandedObjects/Trees/PALM_TOP", Coconut = "Prefabs/StrandedObjects/Food/COCONUT",
            Rock = "Prefabs/StrandedObjects/Props/ROCK", Plant = "Prefabs/StrandedObjects/Farming/YUCCA",
            Crab = "Prefabs/StrandedObjects/Animals/CRAB", Crate = "Prefabs/StrandedObjects/Containers/CRATE",
            Wreck = "Prefabs/StrandedObjects/Shipwrecks/SHIPWRECK", Grass = "Prefabs/Scenery/GRASS", Seaweed = "Prefabs/Scenery/SEAWEED";

        /// <summary>
        /// Field names are passed as strings and must match the components' own field names; the
        /// compiler cannot check them.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterPrefab(Palm, () =>
            {
                InteractiveObject_PALM palm = Item<InteractiveObject_PALM>("PALM_TREE", "Palm Tree", InteractiveObjectType.NONE, 100f);
                // The trunk is climbed as a tree ladder up to the crown, where the fruit hang; it goes with the felled tree.
                GameObject trunk = Scene.Child(palm.gameObject, "Trunk");
                // The trigger sits on the IGNORE_RAYCAST layer, apart from the INTERACTIVE_OBJECTS
                // layer that Item gives the palm itself.
                trunk.layer = Layers.IGNORE_RAYCAST;
                BoxCollider climb = trunk.AddComponent<BoxCollider>();
                climb.isTrigger = true;
                // The 7-tall box centred at 3.5 spans the trunk from its base at local height 0 up
                // to 7.
                climb.center = new Vector3(0f, 3.5f, 0f);
                climb.size = new Vector3(1f, 7f, 1f);
                Scene.Add<Ladders>(trunk, "isTree", true);
                GameObject spawner = Engine.CreatePrefab("FruitSpawner");
                // Three spawn points at local x of -1, 0 and 1 (i - 1 for i = 0, 1, 2), each 0.3
                // forward of the spawner.
                for (int i = 0; i < 3; i++) Scene.Child(spawner, "Point" + i).transform.localPosition = new Vector3(i - 1, 0f, 0.3f);
                // Scene.Add returns the LandingSpot component, so .gameObject is taken to pass the
                // object itself. Stump and LandingSpot are children of the palm.
                return Scene.Wire(palm, "_treeNumber", 3, "_treeTrunk", trunk.transform,
                    "_fruit", Load<InteractiveObject_FOOD>(Coconut), "_fruitSpawnerPrefab", spawner,
                    "_stump", Scene.Child(palm.gameObject, "Stump"), "_landingSpot", Scene.Add<LandingSpot>(Scene.Child(palm.gameObject, "LandingSpot"), "_species", FlockSpecies.Seagull).gameObject).gameObject;
            });
            // TreeManager in WorldRig uses three PalmLog pieces and one PalmTop piece.
            Engine.RegisterPrefab(PalmLog, () => Log("PALM_LOG", "Palm Log"));
            Engine.RegisterPrefab(PalmTop, () => Log("PALM_TOP", "Palm Top"));
            // Coconut is the only item here that gets "_canPickup", passed through Item's extra
            // fields.
            Engine.RegisterPrefab(Coconut, () => Item<InteractiveObject_FOOD>("COCONUT", "Coconut", InteractiveObjectType.FOOD_COCONUT, 10f, "_canPickup", true).gameObject);
            Engine.RegisterPrefab(Rock, () =>
            {
                InteractiveObject_HARVESTRESOURCE rock = Item<InteractiveObject_HARVESTRESOURCE>("ROCK", "Rock", InteractiveObjectType.NONE, 100f);
                // Its model is drawn within 150 of the camera, and by its zone's terrain imposter when the zone is seen from afar.
                GameObject mesh = Scene.Child(rock.gameObject, "Model");
                // The same MeshRenderer is listed in the LOD entry and, through the
                // RenderableObject, in the billboard list.
                var model = new RenderableObject { MeshFilter = mesh.AddComponent<MeshFilter>(), MeshRenderer = mesh.AddComponent<MeshRenderer>() };
                LodController lod = Scene.Add<LodController>(rock.gameObject, "_lods", new[] { new LOD { Renderers = new Renderer[] { model.MeshRenderer }, CullingDistance = 150 } },
                    "_billboardLOD", new BillboardLOD { ObjectsToBillboard = new List<RenderableObject> { model } }, "_terrainBillboard", true);
                // Harvesting uses the Stone prefab, with the "Spawn" child as its single spawn
                // transform.
                return Scene.Wire(rock, "_resources", new[] { Resources.Load<GameObject>(GatherPrefabs.Stone) }, "_resourceSpawns", new[] { Scene.Child(rock.gameObject, "Spawn").transform },
                    "_lodController", lod).gameObject;
            });
            Engine.RegisterPrefab(Plant, () =>
            {
                InteractiveObject_HARVESTPLANT plant = Item<InteractiveObject_HARVESTPLANT>("YUCCA", "Yucca", InteractiveObjectType.NONE, 20f);
                // Harvested leaves spawn at the plant's own transform. The "Full" and "Harvested"
                // children are its two models.
                return Scene.Wire(plant, "_harvestPrefabs", new[] { Resources.Load<GameObject>(GatherPrefabs.Leaves) }, "_harvestPrefabsPosition", plant.transform,
                    "_fullModel", Scene.Child(plant.gameObject, "Full"), "_harvestedModel", Scene.Child(plant.gameObject, "Harvested")).gameObject;
            });
            Engine.RegisterPrefab(Crab, () =>
            {
                InteractiveObject_CRAB crab = CreaturePrefabs.Shootable(Item<InteractiveObject_CRAB>("CRAB", "Crab", InteractiveObjectType.ANIMALS_CRAB, 10f, "_quantity", 1));
                crab.gameObject.AddComponent<AudioSource>();
                // Item always creates a kinematic body; the crab, like the logs, turns that off so
                // physics can move it.
                crab.GetComponent<Rigidbody>().isKinematic = false;
                // The Animation added here is handed to LandCrab, and the crab is then wired back
                // to that LandCrab.
                LandCrab ai = Scene.Add<LandCrab>(crab.gameObject, "anim", crab.gameObject.AddComponent<Animation>());
                return Scene.Wire(crab, "_crab", ai).gameObject;
            });
            Engine.RegisterPrefab(Crate, () =>
            {
                InteractiveObject_CONTAINER crate = Item<InteractiveObject_CONTAINER>("CRATE", "Crate", InteractiveObjectType.CONTAINER, 100f);
                Transform slot = Scene.Child(crate.gameObject, "Slot").transform;
                // The slot child sits 0.8 behind the crate's origin along local -z.
                slot.localPosition = new Vector3(0f, 0f, -0.8f);
                // A single Hardcase slot, the same slot type that WorldRig's LootContainerManager
                // fills with coconuts.
                LootContainer loot = Scene.Add<LootContainer>(crate.gameObject, "_slots", new[] { new LootContainer.Slot {
                    slotType = LootContainerManager.Containers.Hardcase, slotPosition = slot } });
                return Scene.Wire(crate, "_doors", new Door[0], "_objectSpawner", loot).gameObject;
            });
            Engine.RegisterPrefab(Wreck, () =>
            {
                // The wreck is not built through Item, so it has no Rigidbody, collider or
                // InteractiveObject; it has only its LE_Object id.
                GameObject go = Engine.CreatePrefab("Shipwreck");
                Scene.Add<LE_Object>(go, "PrefabId", "SHIPWRECK");
                GameObject point = Scene.Child(go, "ContainerSpawn");
                point.transform.localPosition = new Vector3(2f, 1f, 0f);
                // One spawn point at local (2, 1, 0) that offers the Crate prefab with rarity 70.
                Scene.Add<LootContainerSpawner>(go, "_prefabId", "SHIPWRECK", "_shipwreckMarker", Scene.Child(go, "Marker").AddComponent<Shipwreck_Marker>().transform,
                    "_containerSpawn", new System.Collections.Generic.List<LootContainerSpawner.Spawn> { new LootContainerSpawner.Spawn { position = point.transform,
                        containers = new[] { new LootContainerSpawner.Container { prefab = Resources.Load<GameObject>(Crate), rarity = 70f } } } });
                return go;
            });
            // Grass and Seaweed are the prefabs that WorldRig's FollowSpawn grid scatters.
            Engine.RegisterPrefab(Grass, () => Scenery("GRASS"));
            Engine.RegisterPrefab(Seaweed, () => Scenery("SEAWEED"));
        }

        // A piece of a felled palm: its body falls and is pushed by the game.
        static GameObject Log(string id, string name)
        {
            // Palm logs have 50 health and the CRAFTING_STICK_LOG type.
            InteractiveObject_PALM_LOG log = Item<InteractiveObject_PALM_LOG>(id, name, InteractiveObjectType.CRAFTING_STICK_LOG, 50f);
            log.GetComponent<Rigidbody>().isKinematic = false;
            return log.gameObject;
        }

        /// <summary>
        /// Resources.Load returns null for a missing path, so this call then throws. It returns
        /// null when the prefab has no T component.
        /// </summary>
        static T Load<T>(string path) where T : Component
        {
            return Resources.Load<GameObject>(path).GetComponent<T>();
        }

        // A physical object of the game: its LE_Object for the map editor, body, box, blank mesh and the class with its saved id, name and health.
        static T Item<T>(string id, string name, InteractiveObjectType type, float health, params object[] fields) where T : InteractiveObject
        {
            GameObject go = Engine.CreatePrefab(name);
            // Every item starts on the INTERACTIVE_OBJECTS layer with a kinematic body; callers
            // that need physics clear isKinematic afterwards.
            go.layer = Layers.INTERACTIVE_OBJECTS;
            Scene.Add<LE_Object>(go, "PrefabId", id);
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            Collider box = go.AddComponent<BoxCollider>();
            // The MeshFilter has no mesh; the renderer is kept only to be listed in "_renderers".
            go.AddComponent<MeshFilter>();
            Renderer renderer = go.AddComponent<MeshRenderer>();
            // The one box collider is listed in both "_colliders" and "_allColliders".
            T item = Scene.Add<T>(go, "_prefabId", id, "_displayName", name, "_cType", new CraftingType { IType = type },
                "_isDamageable", true, "_healthPoints", health, "_isInteractive", true, "_rigidbody", body,
                "_colliders", new[] { box }, "_allColliders", new[] { box }, "_renderers", new[] { renderer }, "_selecting", go.AddComponent<Selecting>());
            // Caller-specific fields are applied by Scene.Wire only after Scene.Add has set the
            // common fields.
            return Scene.Wire(item, fields);
        }

        // Pooled scenery that FollowSpawn scatters: a blank mesh with its material.
        static GameObject Scenery(string name)
        {
            GameObject go = Engine.CreatePrefab(name);
            // Scenery goes on TERRAIN_OBJECTS_DETAILS and gets no collider or body.
            go.layer = Layers.TERRAIN_OBJECTS_DETAILS;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            // Every scenery prefab gets its own new Material with the Standard shader.
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return go;
        }
    }
}
