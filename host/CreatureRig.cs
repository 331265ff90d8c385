// The creatures of level 2: fish schools kept around the player, sharks that take the player as bait, whales and
// snakes that the world scatters, and flocks of birds that perch on the palms' landing spots.
using System.Collections.Generic;
using Prinelix;
using Prinelix.AI;
using UnityEngine;
using static Zone;

namespace Host
{
    public static class CreatureRig
    {
        public static void Build()
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.AddComponent<PiscusBait>();
            GameObject go = Scene.Create("Creatures");
            go.AddComponent<PiscusInspectionManager>();
            go.AddComponent<LandingSpotController>();

            var biomes = new List<FishSystem.BiomePopulation>();
            foreach (BiomeType biome in new[] { BiomeType.DEEP_SEA, BiomeType.MEDIUM, BiomeType.SHALLOW, BiomeType.ISLAND, BiomeType.ISLAND_SMALL, BiomeType.ISLAND_ROCK, BiomeType.BEACH })
            {
                var fish = new List<FishSystem.FishPopulation> { School(CreaturePrefabs.ArcherFish, 12) };
                if (biome <= BiomeType.SHALLOW) fish.Add(School(CreaturePrefabs.Lionfish, 6));
                biomes.Add(new FishSystem.BiomePopulation { Name = biome.ToString(), Biome = biome, FishSpecies = fish });
            }
            Scene.Add<FishSystem>(Scene.Child(go, "FishSystem"), "_width", 40, "_fishCollisionDetectionLayerMask", (LayerMask)(1 << Layers.TERRAIN),
                "_pooledParent", Scene.Child(go, "FishPool").transform, "_allowPoolGrowth", true, "_biomePopulations", biomes);

            // Seagulls by day, bats by night, over the zone the player is in.
            GameObject flocks = Scene.Child(go, "Flocks");
            GameObject audio = Engine.CreatePrefab("FlockAudio");
            audio.AddComponent<AudioSource>();
            FlockAudio sound = audio.AddComponent<FlockAudio>();
            GamePrefabs.Process(audio);
            Scene.Add<SimpleFlockProvider>(flocks, "_flocks", new List<FlockData> { Flock(FlockSpecies.Seagull, CreaturePrefabs.Seagull, 8, 30, 6f, 19f),
                Flock(FlockSpecies.Bat, CreaturePrefabs.Bat, 6, 30, 19f, 5f) });
            Scene.Add<FlockController>(flocks, "_player", player.transform, "_avoidanceMask", (LayerMask)(1 << Layers.TERRAIN | 1 << Layers.TERRAIN_OBJECTS_DETAILS),
                "_center", new Vector3(0f, 8f, 0f), "_size", new Vector2(60f, 25f), "_spawnBuffer", new Vector2(20f, 0f),
                "_flockProvider", flocks.GetComponent<SimpleFlockProvider>(), "_flockAudioPrefab", sound);

            // Appended after the world's own rules, so that the objects those place stay where they were.
            GameObject rules = Scene.Child(go, "Rules");
            StrandedWorld.Instance.proceduralObjects.AddRange(new[] {
                WorldRig.Rule(rules, CreaturePrefabs.Shark, new[] { BiomeType.DEEP_SEA, BiomeType.MEDIUM }, -60f, -8f, 90f, 32, 2, 2),
                WorldRig.Rule(rules, CreaturePrefabs.Whale, new[] { BiomeType.DEEP_SEA }, -60f, -20f, 90f, 64, 2, 1),
                WorldRig.Rule(rules, CreaturePrefabs.Snake, new[] { BiomeType.ISLAND, BiomeType.ISLAND_SMALL }, 2f, 20f, 30f, 32, 2, 2, "randomRotation", true) });
            go.SetActive(true);
        }

        static FishSystem.FishPopulation School(string prefab, int count)
        {
            return new FishSystem.FishPopulation { FishComponent = Resources.Load<GameObject>(prefab).GetComponent<Fish>(), MaxPopulation = count, ActiveFish = new List<Fish>() };
        }

        // A flock of so many birds that starts at that chance a second between the two hours.
        static FlockData Flock(FlockSpecies species, string prefab, int population, int percentage, float start, float end)
        {
            return Scene.Wire(new FlockData(), "_species", species, "_prefab", Resources.Load<GameObject>(prefab).GetComponent<FlockChild>(),
                "_population", population, "_percentage", percentage, "_startTime", start, "_endTime", end);
        }
    }
}
