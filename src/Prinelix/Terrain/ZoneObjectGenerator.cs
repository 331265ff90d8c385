/*
 * Places prefabs from StrandedWorld.Instance.proceduralObjects onto a zone's terrain. A 512 by 512
 * grid of GenerationPoints records the terrain's height, slope rotation and steepness at each
 * point. Procedural object sets scatter copies over that grid, while Position sets drop copies at
 * one fixed spot above the zone. There are two routes. A Timing coroutine route reads the grid
 * stored on the zone and spreads instantiation over frames, and a synchronous route builds its own
 * grid and finishes in one call. Each object set gets a fresh System.Random seeded with
 * StrandedWorld.WORLD_SEED minus the given seed, so with the same terrain and seed every set sees
 * the same random sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

namespace Prinelix.Terrain
{
    public static class ZoneObjectGenerator
    {
        /// <summary>
        /// Grid points per side. Both grid builders fill INDEX_SIZE by INDEX_SIZE points, and the
        /// scatter loops walk the same range.
        /// </summary>
        private const int INDEX_SIZE = 512;

        /// <summary>
        /// Builds a point grid of the shape the coroutine route reads from zone.GenerationPoints.
        /// The first index walks world Z and the second walks world X, so vectors[x, z] sits at the
        /// terrain origin plus (GRID_SIZE * z, GRID_SIZE * x).
        /// </summary>
        public static GenerationPoints[,] GenerateGridData(Zone zone)
        {
            const float TERRAIN_RESOLUTION = 1f;
            // 0.9765625 is 500/512, so the 512 points per side cover 500 world units; point 256
            // lies 250 units in.
            const float GRID_SIZE = 0.9765625f;
			GenerationPoints[,] vectors = new GenerationPoints[INDEX_SIZE,INDEX_SIZE];
			
			UnityEngine.Terrain terrain = zone.Terrain;
			TerrainData terrainData = zone.Terrain.terrainData;
			
			for (int x = 0; x < INDEX_SIZE; x++)
			{
			    for (int z = 0; z < INDEX_SIZE; z++)
			    { 
			        // One heightmap sample is read per grid point, with z as the sample column and
			        // x as the row. The stored y is the sampled height minus 100, and minHeight
			        // and maxHeight are later compared against this shifted value.
			        float height = terrainData.GetHeight((int)TERRAIN_RESOLUTION * z, (int)TERRAIN_RESOLUTION * x) - 100;  
			        Vector3 groundPosition = new Vector3((terrain.transform.position.x + (GRID_SIZE * z)), height, (terrain.transform.position.z + (GRID_SIZE * x)));
					
					// Dividing by 500 turns the offset back into 0..1 terrain coordinates: z = 256
					// gives 250 / 500 = 0.5, and the last point, 511, gives about 0.998.
					float normalizedPosX = (groundPosition.x - terrain.transform.position.x) / 500f;
					float normalizedPosZ = (groundPosition.z - terrain.transform.position.z) / 500f;
			        // The rotation turns world up onto the terrain normal, so objects follow the
			        // slope.
			        Quaternion terrainRotation = Quaternion.FromToRotation(Vector3.up, terrainData.GetInterpolatedNormal(normalizedPosX, normalizedPosZ));
					
					// TerrainData.GetSteepness returns degrees; the scatter passes compare this
					// value with maxSteepness.
					float steepness = terrainData.GetSteepness(normalizedPosX, normalizedPosZ);
					
                    // Every point starts unoccupied; only scatter passes with occupyPoint on mark
                    // it.
                    vectors[x, z] = new GenerationPoints(groundPosition, terrainRotation, false, steepness);
			    }
			}
            return vectors;
		}

        /// <summary>
        /// Starts the per-zone coroutine and returns the value that, when yielded from a calling
        /// Timing coroutine, waits until every object set has been handled.
        /// </summary>
        public static float GenerateProceduralObjectAsync(Zone zone, int seed)
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(GenerateProceduralObjects_Sequence(zone, seed)));
        }

        private static IEnumerator<float> GenerateProceduralObjects_Sequence(Zone zone, int seed)
        {
            // Every Procedural set in this run shares this grid, so points occupied by one set
            // stay occupied for the sets after it.
            var gridVector = zone.GenerationPoints;

            foreach (ZoneObjects spawnObject in StrandedWorld.Instance.proceduralObjects)
            {
                bool allowSpawn = false;

                // A set with allBiomes off spawns only if zone.Biome appears in biomesToAffect; an
                // empty list skips the set.
                if (spawnObject.allBiomes == false)
                {
                    for (int s = 0; s < spawnObject.biomesToAffect.Length; s++)
                    {
                        if (spawnObject.biomesToAffect[s] == zone.Biome)
                        {
                            allowSpawn = true;
                        }
                    }
                }
                else
                {
                    allowSpawn = true;
                }

                if (!allowSpawn)
                {
                    continue;
                }


                // Each set's child coroutine is waited on before the next set starts, so sets run
                // in list order. Any other generation type places nothing.
                switch (spawnObject.generationType)
                {
                    default:
                        break;

                    case ZoneObjects.GenerationTypes.Position:
                        yield return (Timing.WaitUntilDone(Timing.RunCoroutine(GenerateProceduralObjectsPosition_Sequence(spawnObject, zone, seed))));
                        break;

                    case ZoneObjects.GenerationTypes.Procedural:
                        yield return (Timing.WaitUntilDone(Timing.RunCoroutine(GenerateProceduralObjectsProcedural_Sequence(spawnObject, zone, gridVector, seed))));
                        break;
                }
            }
        }

        /// <summary>
        /// Makes spawnAmount trials at one spot. Each trial draws an object index, a scale value
        /// and a spawn roll in that order, so every trial uses the same number of draws whether or
        /// not an object is made.
        /// </summary>
        private static IEnumerator<float> GenerateProceduralObjectsPosition_Sequence(ZoneObjects zoneObjects, Zone zone, int seed)
        {
            System.Random randomTileSeed = new System.Random(StrandedWorld.WORLD_SEED - seed);

            int objectCount = 0;
            for (int r = 0; r < zoneObjects.spawnAmount; r++)
            {
                int objectIndex = randomTileSeed.Next(0, zoneObjects.objects.Length);
                float randomScale = (float)randomTileSeed.NextDouble();

                float spawnChance = (float)randomTileSeed.NextDouble();
                // spawnChance is a percentage: 25 means a roll below 0.25 succeeds.
                if (spawnChance < zoneObjects.spawnChance / 100f)
                {
                    // A capLimit of 0 means no cap. Otherwise at most capLimit copies are made,
                    // though the remaining trials still draw numbers.
                    if (zoneObjects.capLimit == 0 || objectCount < zoneObjects.capLimit)
                    {
                        GameObject generatedObject = UnityEngine.Object.Instantiate(zoneObjects.objects[objectIndex]);
                        // Every copy from this set lands on the same point: 100 units above the
                        // zone's world position, plus manualPosition.
                        generatedObject.transform.position = zone.WorldPosition + Vector3.up * 100 + zoneObjects.manualPosition;
                        generatedObject.transform.parent = zone.SaveContainer;
                        objectCount++;
                        // Yielding after each copy spreads instantiation across frames.
                        yield return 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Scatters a Procedural set over the grid, testing every step-th point in both directions.
        /// findingPointFailed is set after the first full pass, and the loop body exits once it is
        /// set, so exactly one pass runs. For example, with minObjectCount 5 and only 3 placed, the
        /// loop re-enters and stops at the yield break.
        /// </summary>
        private static IEnumerator<float> GenerateProceduralObjectsProcedural_Sequence(ZoneObjects zoneObjects, Zone zone, GenerationPoints[,] points, int seed)
        {
            System.Random randomTileSeed = new System.Random(StrandedWorld.WORLD_SEED - seed);

            bool findingPointFailed = false;

            // detailAmountFactor must be positive. With a step of 4, the loops visit indexes 0, 4,
            // ... 504, which is 127 per side, because 508 is excluded.
            int step = zoneObjects.detailAmountFactor;

            int objectCount = 0;
            while (objectCount < zoneObjects.minObjectCount || (zoneObjects.minObjectCount == 0 && !findingPointFailed))
            {
                if (findingPointFailed)
                {
                    yield break;
                }

                for (int x = 0; x < INDEX_SIZE - step; x += step)
                {
                    for (int z = 0; z < INDEX_SIZE - step; z += step)
                    {
                        // A roll is drawn at every visited point. Later draws happen only at
                        // points that pass the spawn, occupancy, height and steepness tests, so
                        // the sequence depends on the terrain.
                        float spawnChance = (float)randomTileSeed.NextDouble();

                        if (spawnChance < zoneObjects.spawnChance / 100f)
                        {
                            GenerationPoints point = points[x, z];

                            // With occupyPoint on, a point already taken by an earlier copy or set
                            // is skipped. With it off, occupancy is ignored.
                            if ((zoneObjects.occupyPoint && !point.Occupied) || zoneObjects.occupyPoint == false)
                            {
                                // The height band is half-open: minHeight is included and
                                // maxHeight is excluded, both measured against the shifted y.
                                if (point.Position.y >= zoneObjects.minHeight && point.Position.y < zoneObjects.maxHeight)
                                {
                                    if (point.steepNess < zoneObjects.maxSteepness)
                                    {
                                        int objectIndex = randomTileSeed.Next(0, zoneObjects.objects.Length);

                                        // All three angles are drawn even when only the Y angle or
                                        // none is used, so each passing point uses the same number
                                        // of draws.
                                        int randomRotationX = randomTileSeed.Next(0, 360);
                                        int randomRotationY = randomTileSeed.Next(0, 360);
                                        int randomRotationZ = randomTileSeed.Next(0, 360);

                                        // Offsets are drawn in whole hundredths. For example,
                                        // minPositionOffset.x -0.5 and maxPositionOffset.x 0.5
                                        // give Next(-50, 50), so the result runs from -0.50 up to
                                        // 0.49. Each min must not exceed its max, or Random.Next
                                        // throws.
                                        Vector3 randomOffset = new Vector3(randomTileSeed.Next((int)(zoneObjects.minPositionOffset.x * 100), (int)(zoneObjects.maxPositionOffset.x * 100)) / 100f,
                                            randomTileSeed.Next((int)(zoneObjects.minPositionOffset.y * 100), (int)(zoneObjects.maxPositionOffset.y * 100)) / 100f,
                                            randomTileSeed.Next((int)(zoneObjects.minPositionOffset.z * 100), (int)(zoneObjects.maxPositionOffset.z * 100)) / 100f);

                                        if (zoneObjects.capLimit == 0 || objectCount < zoneObjects.capLimit)
                                        {
                                            GameObject genObj = UnityEngine.Object.Instantiate(zoneObjects.objects[objectIndex]);
                                            genObj.transform.position = point.Position + zoneObjects.offsetPosition + randomOffset;
                                            genObj.transform.parent = zone.SaveContainer;

                                            // terrainSnap sets the slope rotation first. The
                                            // random spin is then applied on top in local space,
                                            // so a spun object still follows the slope.
                                            if (zoneObjects.terrainSnap)
                                            {
                                                genObj.transform.rotation = point.Rotation;
                                            }

                                            // randomRotation takes precedence: the full X, Y, Z
                                            // spin applies only when randomRotation is off.
                                            if (zoneObjects.randomRotation)
                                            {
                                                genObj.transform.Rotate(Vector3.up * randomRotationY);
                                            }
                                            else if (zoneObjects.randomFullRotation)
                                            {
                                                genObj.transform.Rotate(new Vector3(randomRotationX, randomRotationY, randomRotationZ));
                                            }

                                            if (zoneObjects.occupyPoint)
                                            {
                                                // The point comes from the grid, so tests later in
                                                // this run see it as occupied.
                                                point.Occupied = true;
                                            }

                                            objectCount++;

                                            yield return 0f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                findingPointFailed = true;
                yield return 0f;
            }
        }

        /// <summary>
        /// Synchronous route. It builds a fresh grid the same way as GenerateGridData and places
        /// every object set before returning. The grid is local, so occupancy is shared between
        /// sets only within this call. Biome filtering happens inside the two helpers.
        /// </summary>
        public static void GenerateProceduralObjects(Zone zone, int seed)
        {
            const float TERRAIN_RESOLUTION = 1f;
            const float GRID_SIZE = 0.9765625f;
            GenerationPoints[,] gridVector = new GenerationPoints[INDEX_SIZE, INDEX_SIZE];
            TerrainData terrainData = zone.Terrain.terrainData;
            for (int x = 0; x < INDEX_SIZE; x++)
            {
                for (int z = 0; z < INDEX_SIZE; z++)
                {
                    float height = terrainData.GetHeight((int)TERRAIN_RESOLUTION * z, (int)TERRAIN_RESOLUTION * x) - 100;
                    Vector3 groundPosition = new Vector3((zone.Terrain.transform.position.x + (GRID_SIZE * z)), height, (zone.Terrain.transform.position.z + (GRID_SIZE * x)));

                    float normalizedPosX = (groundPosition.x - zone.Terrain.transform.position.x) / 500f;
                    float normalizedPosZ = (groundPosition.z - zone.Terrain.transform.position.z) / 500f;
                    Quaternion terrainRotation = Quaternion.FromToRotation(Vector3.up, terrainData.GetInterpolatedNormal(normalizedPosX, normalizedPosZ));

                    float steepness = terrainData.GetSteepness(normalizedPosX, normalizedPosZ);

                    gridVector[x, z] = new GenerationPoints(groundPosition, terrainRotation, false, steepness);
                }
            }

            foreach (ZoneObjects spawnObject in StrandedWorld.Instance.proceduralObjects)
            {
                switch (spawnObject.generationType)
                {
                    default:
                        break;

                    case ZoneObjects.GenerationTypes.Procedural:
                        GenerateProceduralObjectRandom(gridVector, seed, zone.Biome, spawnObject, zone.SaveContainer);
                        break;

                    case ZoneObjects.GenerationTypes.Position:
                        GenerateProceduralObjectPosition(spawnObject, seed, zone.Biome, zone.SaveContainer, zone.WorldPosition);
                        break;
                }
            }
        }

        /// <summary>
        /// Scatters a Procedural set in up to four passes. genObjsEffectiveness counts passes and
        /// ends the loop after the fourth; with minObjectCount 0 it ends after one. Otherwise the
        /// loop repeats while the placed count is at most minObjectCount, so with minObjectCount 5
        /// it runs until 6 are placed or four passes end.
        /// </summary>
        private static void GenerateProceduralObjectRandom(GenerationPoints[,] gridVector, int seedEffect, Zone.BiomeType biome, ZoneObjects genObjs, Transform parent)
        {
            System.Random randomTileSeed = new System.Random(StrandedWorld.WORLD_SEED - seedEffect);

            if (genObjs.allBiomes == false)
            {
                if (!CheckBiomes(genObjs.biomesToAffect, biome))
                {
                    return;
                }
            }

            int genObjsEffectiveness = 0;
            int generatedObjectIterator = 0;
            int step = genObjs.detailAmountFactor;
            while (generatedObjectIterator <= genObjs.minObjectCount)
            {
                if (genObjsEffectiveness > 3)
                {
                    break;
                }
                genObjsEffectiveness++;

                for (int x = 0; x < INDEX_SIZE - step; x += step)
                {
                    for (int z = 0; z < INDEX_SIZE - step; z += step)
                    {
                        GenerationPoints point = gridVector[x, z];
                        // A missing point stops only the current row; the next x row is still
                        // scanned.
                        if (point == null)
                        {
                            Debug.LogError("Missing Grid Point");
                            break;
                        }
                        // This break leaves only the z loop. Every later row hits it at its first
                        // point, though, so nothing more is placed once maxObjectCount is reached.
                        if (generatedObjectIterator >= genObjs.maxObjectCount)
                        {
                            break;
                        }

                        float spawnChance = (float)randomTileSeed.NextDouble();
                        if (spawnChance < genObjs.spawnChance / 100f)
                        {
                            if ((genObjs.occupyPoint && !point.Occupied) || genObjs.occupyPoint == false)
                            {
                                if (point.Position.y >= genObjs.minHeight && point.Position.y < genObjs.maxHeight)
                                {
                                    if (point.steepNess < genObjs.maxSteepness)
                                    {
                                        int objectIndex = randomTileSeed.Next(0, genObjs.objects.Length);

                                        int randomRotationX = randomTileSeed.Next(0, 360);
                                        int randomRotationY = randomTileSeed.Next(0, 360);
                                        int randomRotationZ = randomTileSeed.Next(0, 360);

                                        Vector3 randomOffset = new Vector3(randomTileSeed.Next((int)(genObjs.minPositionOffset.x * 100), (int)(genObjs.maxPositionOffset.x * 100)) / 100f,
                                            randomTileSeed.Next((int)(genObjs.minPositionOffset.y * 100), (int)(genObjs.maxPositionOffset.y * 100)) / 100f,
                                            randomTileSeed.Next((int)(genObjs.minPositionOffset.z * 100), (int)(genObjs.maxPositionOffset.z * 100)) / 100f);

                                        if (genObjs.capLimit == 0 || generatedObjectIterator < genObjs.capLimit)
                                        {
                                            // The copy is spawned at the grid point plus
                                            // offsetPosition. Setting transform.parent keeps that
                                            // world position, and the random offset is then added
                                            // in world space.
                                            GameObject genObj = (GameObject)UnityEngine.Object.Instantiate(genObjs.objects[objectIndex], point.Position + genObjs.offsetPosition, Quaternion.identity);
                                            genObj.transform.parent = parent;
                                            genObj.transform.position += randomOffset;

                                            if (genObjs.terrainSnap)
                                            {
                                                genObj.transform.rotation = point.Rotation;
                                            }

                                            if (genObjs.randomRotation)
                                            {
                                                genObj.transform.Rotate(Vector3.up * randomRotationY);
                                            }
                                            else if (genObjs.randomFullRotation)
                                            {
                                                genObj.transform.Rotate(new Vector3(randomRotationX, randomRotationY, randomRotationZ));
                                            }

                                            if (genObjs.occupyPoint)
                                            {
                                                point.Occupied = true;
                                            }

                                            generatedObjectIterator++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A set with no minimum gets a single pass.
                if (genObjs.minObjectCount == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of the Position coroutine. It uses the same seed, the same three
        /// draws per trial and the same target point, but makes every copy within the call.
        /// </summary>
        private static void GenerateProceduralObjectPosition(ZoneObjects genObjs, int seedEffect, Zone.BiomeType biome, Transform parent, Vector3 zonePosition)
        {
            System.Random randomTileSeed = new System.Random(StrandedWorld.WORLD_SEED - seedEffect);

            if (genObjs.allBiomes == false)
            {
                if (!CheckBiomes(genObjs.biomesToAffect, biome))
                {
                    return;
                }
            }

            int objectCount = 0;
            for (int r = 0; r < genObjs.spawnAmount; r++)
            {
                int objectIndex = randomTileSeed.Next(0, genObjs.objects.Length);
                float randomScale = (float)randomTileSeed.NextDouble();

                float spawnChance = (float)randomTileSeed.NextDouble();
                if (spawnChance < genObjs.spawnChance / 100f)
                {
                    if (genObjs.capLimit == 0 || objectCount < genObjs.capLimit)
                    {
                        GameObject generatedObject = (GameObject)UnityEngine.Object.Instantiate(genObjs.objects[objectIndex], zonePosition + Vector3.up * 100 + genObjs.manualPosition, Quaternion.identity);
                        generatedObject.transform.parent = parent;
                        objectCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search for biome in the list. Returns true on the first match and false for an
        /// empty list.
        /// </summary>
        private static bool CheckBiomes(Zone.BiomeType[] biomes, Zone.BiomeType biome)
        {
            for (int i = 0; i < biomes.Length; i++)
            {
                if (biomes[i] == biome)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
