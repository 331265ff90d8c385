// The world of level 2: StrandedWorld with its 25 zones, each a Terrain with its TerrainData, the rules of
// the generated objects, the world systems (scattered scenery, felled palms, loot), the ocean's sounds and
// sights, and the terrain imposters.
using System.Collections.Generic;
using Prinelix.Rendering;
using UnityEngine;
using static Zone;

namespace Host
{
    /// <summary>
    /// Builds the world in a fixed order: the zones, then StrandedWorld with its procedural rules,
    /// then the world systems, the ocean and the imposters. Each root object is activated only
    /// after its components are wired.
    /// </summary>
    public static class WorldRig
    {
        /// <summary>
        /// Islands is used by the palm, plant, crab and crate rules; Seas only by the wreck.
        /// </summary>
        static readonly BiomeType[] Islands = { BiomeType.ISLAND, BiomeType.ISLAND_SMALL, BiomeType.ISLAND_ROCK };
        static readonly BiomeType[] Seas = { BiomeType.DEEP_SEA, BiomeType.MEDIUM, BiomeType.SHALLOW };

        public static StrandedWorld Build()
        {
            GameObject go = Scene.Create("StrandedWorld");
            // Zones are stored by x * WORLD_ZONES + y. With 5 zones a side, zone (2, 3) is at
            // index 2 * 5 + 3 = 13.
            var zones = new Zone[StrandedWorld.WORLD_ZONES * StrandedWorld.WORLD_ZONES];
            for (int x = 0; x < StrandedWorld.WORLD_ZONES; x++)
                for (int y = 0; y < StrandedWorld.WORLD_ZONES; y++) zones[x * StrandedWorld.WORLD_ZONES + y] = Zone(go, x, y);
            // Each rule gets its own child under this object, named after its prefab.
            GameObject rules = Scene.Child(go, "ProceduralObjects");
            // The Rule arguments are minimum and maximum height, maximum steepness, grid step,
            // percent chance and cap. For example, palms go between heights 0.5 and 20 on slopes
            // up to 30, checking every 8th point with a 4% chance, and at most 40 are placed. The
            // rock rule passes null biomes; Rule sets allBiomes to false, and the extra
            // "allBiomes" true that follows overrides it. The wreck uses Position generation
            // instead: one object at the manual position (120, -8, 80), so its height, step and
            // slope limits are zero.
            StrandedWorld world = Scene.Add<StrandedWorld>(go, "SaveDynamicContainer", Scene.Child(go, "SaveDynamicContainer").transform, "Zones", zones,
                "proceduralObjects", new List<ZoneObjects> {
                    Rule(rules, WorldPrefabs.Palm, Islands, 0.5f, 20f, 30f, 8, 4, 40, "occupyPoint", true, "randomRotation", true),
                    Rule(rules, WorldPrefabs.Rock, null, -60f, 40f, 45f, 16, 2, 25, "allBiomes", true, "occupyPoint", true, "randomFullRotation", true),
                    Rule(rules, WorldPrefabs.Plant, Islands, 1f, 15f, 30f, 16, 3, 15, "occupyPoint", true, "randomRotation", true),
                    Rule(rules, WorldPrefabs.Crab, Islands, 0f, 2f, 30f, 32, 5, 5, "randomRotation", true),
                    Rule(rules, WorldPrefabs.Crate, Islands, -20f, 1.5f, 30f, 32, 3, 3, "randomRotation", true),
                    Rule(rules, WorldPrefabs.Wreck, Seas, 0f, 0f, 0f, 0, 30, 1, "generationType", ZoneObjects.GenerationTypes.Position,
                        "spawnAmount", 1, "manualPosition", new Vector3(120f, -8f, 80f)) });
            // Unlike the zones, the root is not created active, so it is turned on here only after
            // StrandedWorld and its fields are set.
            go.SetActive(true);

            GameObject systems = Scene.Create("WorldSystems");
            // Grass checks every 4th grid point at heights 0.5 to 30 and slopes up to 40, with at
            // most 12 objects. Seaweed goes from -60 to -1 with at most 6. Both raycast only
            // against the TERRAIN layer, which is the layer Zone gives each terrain.
            Scene.Add<FollowSpawn>(systems, "GridObjects2", new[] { new FollowSpawn.BiomeGrid { name = "Scenery", allBiomes = true, biomeParameters = new[] {
                new FollowSpawn.GridObject { Name = "Grass", gridCheckDensity = 4, maxObjects = 12, minHeight = 0.5f, maxHeight = 30f, maxslope = 40f, rarity = 30,
                    cycleGrid = true, randomYRotation = true, grass = true, objectsToSpawn = new[] { Resources.Load<GameObject>(WorldPrefabs.Grass) }, rayCastMasks = 1 << Layers.TERRAIN },
                new FollowSpawn.GridObject { Name = "Seaweed", maxObjects = 6, minHeight = -60f, maxHeight = -1f, rarity = 60, randomYRotation = true,
                    objectsToSpawn = new[] { Resources.Load<GameObject>(WorldPrefabs.Seaweed) }, rayCastMasks = 1 << Layers.TERRAIN } } } });
            // Three palm log segments and one top segment, each loaded from its registered prefab.
            Scene.Add<TreeManager>(systems, "_treeSegments", new[] { Log(WorldPrefabs.PalmLog), Log(WorldPrefabs.PalmLog), Log(WorldPrefabs.PalmLog) },
                "_treeTopSegment", Log(WorldPrefabs.PalmTop));
            // The Hardcase slot matches the crate's slot type; coconuts fill it with rarity 60.
            Scene.Add<LootContainerManager>(systems, "_slotType", new[] { new LootContainerManager.Slot { Name = "Hardcase", container = LootContainerManager.Containers.Hardcase,
                items = new[] { new LootContainerManager.SlotItem { Name = "Coconut", prefab = Resources.Load<GameObject>(WorldPrefabs.Coconut), rarity = 60f } } } });
            systems.SetActive(true);
            Ocean();
            Imposters();
            return world;
        }

        // Around the camera: the calm and deep ocean loops, the plankton in the water, and a far island's billboard.
        static void Ocean()
        {
            GameObject go = Scene.Create("EnvironmentAudio");
            // Both ocean loops are children of this object and start playing as soon as they are
            // made.
            Scene.Add<EnvironmentAudio>(go, "_oceanCalm", Loop(go, "OceanCalm"), "_oceanDeep", Loop(go, "OceanDeep"));
            go.SetActive(true);

            go = Scene.Create("Plankton");
            // 32 particles of size 0.05 follow the main camera; the texture is a blank 16x16.
            Scene.Add<PlanktonSystem>(go, "particleCount", 32, "particleSize", 0.05f, "_transformToFollow", Cameras.Main.transform,
                "_planktonShader", Shader.Find("Prinelix/Plankton"), "_planktonTextures", new[] { new Texture2D(16, 16) });
            go.SetActive(true);

            go = Scene.Create("IslandBillboard");
            // The billboard sits 1500 along +z and 20 up.
            go.transform.position = new Vector3(0f, 20f, 1500f);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<IslandBillboards>();
            go.SetActive(true);
        }

        // A looping clip, playing from the start as the scene's sources do, and its filter for under water.
        static AudioSource Loop(GameObject parent, string name)
        {
            GameObject go = Scene.Child(parent, name);
            AudioSource source = go.AddComponent<AudioSource>();
            // The clip is loaded from "Audio/" plus the child's name, such as "Audio/OceanCalm".
            source.clip = Resources.Load<AudioClip>("Audio/" + name);
            source.loop = true;
            source.Play();
            // The low-pass filter starts disabled.
            go.AddComponent<AudioLowPassFilter>().enabled = false;
            return source;
        }

        // The pools of the terrain imposters that stand in for a zone's objects seen from afar, and of their meshes.
        static void Imposters()
        {
            GameObject go = Scene.Create("TerrainImposterManager");
            // The proxy prefab is given a MeshFilter, a MeshRenderer and a RenderableProxy, then
            // passed through GamePrefabs.Process before its component is handed over.
            GameObject proxy = Engine.CreatePrefab("RenderableProxy");
            proxy.AddComponent<MeshFilter>();
            proxy.AddComponent<MeshRenderer>();
            proxy.AddComponent<RenderableProxy>();
            Scene.Add<TerrainImposterManager>(go, "_inactiveContainer", Scene.Child(go, "Inactive").transform,
                "_renderableProxyPoolContainer", Scene.Child(go, "ProxyPool").transform,
                "_imposterPrefab", Engine.CreatePrefab("TerrainImposter").AddComponent<TerrainImposter>(),
                "_renderableProxyPrefab", GamePrefabs.Process(proxy).GetComponent<RenderableProxy>());
            go.AddComponent<LodImposterManager>();
            go.SetActive(true);
        }

        // A zone's corner lies at its transform; the centre tile (2, 2) is around the origin.
        static Zone Zone(GameObject world, int x, int y)
        {
            GameObject go = Scene.Create("Zone_" + x + "_" + y, world.transform, active: true);
            go.layer = Layers.TERRAIN;
            // For x = 0, the corner is at (0 - 2) * ZONE_SIZE - HALF_ZONE_SIZE. For x = 2, it is
            // at -HALF_ZONE_SIZE, so that zone spans -HALF to +HALF.
            go.transform.position = new Vector3((x - 2) * StrandedWorld.ZONE_SIZE - StrandedWorld.HALF_ZONE_SIZE, StrandedWorld.TERRAIN_Y_POSITION,
                (y - 2) * StrandedWorld.ZONE_SIZE - StrandedWorld.HALF_ZONE_SIZE);
            var data = new TerrainData { heightmapResolution = StrandedWorld.ZONE_HEIGHTMAP_SIZE,
                size = new Vector3(StrandedWorld.ZONE_SIZE, StrandedWorld.ZONE_HEIGHTMAP_HEIGHT, StrandedWorld.ZONE_SIZE) };
            Terrain terrain = go.AddComponent<Terrain>();
            // The Terrain and the TerrainCollider share one TerrainData, so what is drawn and what
            // collides use the same heights.
            terrain.terrainData = data;
            go.AddComponent<TerrainCollider>().terrainData = data;
            return Scene.Add<Zone>(go, "_terrain", terrain, "SaveContainer", Scene.Child(go, "SaveContainer").transform,
                "_proxyContainer", Scene.Child(go, "ProxyContainer").transform);
        }

        // Procedural rules scan every step-th grid point: spawn chance in percent, world height and steepness limits.
        public static ZoneObjects Rule(GameObject rules, string prefab, BiomeType[] biomes, float minHeight, float maxHeight, float maxSteepness,
            int step, int chance, int cap, params object[] fields)
        {
            // Resources.Load returns null for a missing path, and prefabObject.name then throws.
            GameObject prefabObject = Resources.Load<GameObject>(prefab);
            // The cap is passed as both maxObjectCount and capLimit; allBiomes starts false.
            ZoneObjects rule = Scene.Add<ZoneObjects>(Scene.Child(rules, prefabObject.name), "objects", new[] { prefabObject }, "allBiomes", false,
                "biomesToAffect", biomes, "minHeight", minHeight, "maxHeight", maxHeight, "maxSteepness", maxSteepness, "detailAmountFactor", step,
                "spawnChance", chance, "maxObjectCount", cap, "capLimit", cap);
            // The extra fields are applied last, so they replace any value set above.
            return Scene.Wire(rule, fields);
        }

        static InteractiveObject_PALM_LOG Log(string path)
        {
            // Loads a registered log prefab and returns its InteractiveObject_PALM_LOG, or null if
            // it has none.
            return Resources.Load<GameObject>(path).GetComponent<InteractiveObject_PALM_LOG>();
        }
    }
}
