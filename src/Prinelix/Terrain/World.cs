/*
 * Keeps a 5x5 grid of zone maps in memory and moves it between procedural generation, a folder
 * tree on disk and a terrain stitching step. CreateWorld fills every cell from seeds 0 to 24 and
 * stitches the edges. SaveWorld stitches again, writes the world seed file, then writes each cell
 * under an x_y folder. LoadWorld validates that folder tree, then reads the seed, then reads every
 * map back into the grid, and returns a LoadingResult instead of throwing. All methods share the
 * static _mapList, and the same x-major loop order ties each cell to its seed and to its stitching
 * patch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Smooth.Collections;
using Smooth.Algorithms;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

namespace Prinelix.Terrain
{
	public static class World
	{
	    public const string WORLD_SEED_FILENAME = "Seed.sdd";
	    public static readonly string WORLD_FOLDER_PATH = UnityEngine.Application.dataPath + "/Data/Editor/World/";

	    /// <summary>
	    /// Returns the grid array itself, so callers can read and assign cells directly.
	    /// CreateWorld and LoadWorldMaps replace the array, so a reference taken before those calls
	    /// no longer points at the live grid.
	    /// </summary>
	    public static Map[,] MapList 
	    {
            get
            {
                return _mapList;
            }
	    }

	    private static Map[,] _mapList = new Map[5,5];

        /// <summary>
        /// Checks the disk layout before any loading. The seed file must exist, the world folder
        /// must have at least one subdirectory, all 25 x_y folders must exist, and each subfolder
        /// inside them must pass Maps.ValidateMapFolder. The first failure returns with a message.
        /// An x_y folder with no subfolders passes here and is only reported later by
        /// LoadWorldMaps.
        /// </summary>
        private static LoadingResult ValidateWorldFolders()
	    {
	        if (File.Exists(WORLD_FOLDER_PATH + WORLD_SEED_FILENAME) == false)
	        {
	            return new LoadingResult
	            {
	                Message = "ValidateWorldFolders:: Seed file missing.",
	                Succeeded = false,
	            };
	        }

	        try
	        {
	            if (Directory.GetDirectories(WORLD_FOLDER_PATH).Length == 0)
	            {
	                return new LoadingResult()
	                {
	                    Message = "ValidateWorldFolders:: Empty world folder.",
	                    Succeeded = false
	                };
	            }
	        }
	        catch (Exception e)
	        {
	            return new LoadingResult()
	            {
	                Message = "ValidateWorldFolders:: " + e.Message,
	                Succeeded = false
	            };
	        }

	        try
	        {
	            for (int x = 0; x < 5; x++)
	            {
	                for (int y = 0; y < 5; y++)
	                {
	                    // Folder names are the grid coordinates, so cell (3,1) is checked in the
	                    // folder 3_1.
	                    var mapFolder = WORLD_FOLDER_PATH + x + "_" + y;

	                    if (Directory.Exists(mapFolder))
	                    {
	                        var mapCoordDirs = Directory.GetDirectories(mapFolder);
	                        foreach (string mapCoordDir in mapCoordDirs)
	                        {
	                            // The subfolder's own name is passed to the validator as the map
	                            // coordinate string.
	                            var mapCoord = Path.GetFileName(mapCoordDir);
	                            var mapDir = mapFolder + "/" + mapCoord + "/";

	                            if (Maps.ValidateMapFolder(mapDir, mapCoord) == false)
	                            {
	                                return new LoadingResult()
	                                {
	                                    Message = "ValidateWorldFolders:: Missing or incomplete folder for map [" + mapCoord + "]",
	                                    Succeeded = false
	                                };
	                            }
	                        }
	                    }
	                    else
	                    {
	                        return new LoadingResult()
	                        {
	                            Message = "ValidateWorldFolders:: Missing or incomplete world folders.",
	                            Succeeded = false
	                        };
	                    }
	                }
	            }
	        }
	        catch (Exception e)
	        {
	            return new LoadingResult()
	            {
	                Message = "ValidateWorldFolders:: " + e.Message,
	                Succeeded = false
	            };
	        }

	        return new LoadingResult()
	        {
	            Succeeded = true
	        };
	    }

        /// <summary>
        /// Builds one in-memory map for cell (x, y). Here seed is the cell's x-major index, and it
        /// is subtracted from the world seed for both the biome roll and the heightmap. The same
        /// world seed and cell therefore give the same terrain. ObjectData starts as an empty
        /// JObject, so the map has no placed objects.
        /// </summary>
        private static Map CreateProceduralMap(int x, int y, int seed)
        {
            Map map = new Map();

            var biome = WorldTools.GenerateZoneBiome(Zone.BiomeType.RANDOM, StrandedWorld.WORLD_SEED - seed);

            // The centre cell of the 5x5 grid always gets the small-island biome, whatever the
            // random roll chose.
            if (x == 2 && y == 2)
            {
                biome = Zone.BiomeType.ISLAND_SMALL;
            }

            var heightmapData = WorldTools.GenerateZoneHeightmap(biome, StrandedWorld.WORLD_SEED - seed);

            map.EditorData = new MapEditorData()
            {
                Name = MapNameGenerator.GenerateRandomMapName(seed),
                Id = string.Format("{0}_{1}_{2}", "INTERNAL_PROCEDURAL", x, y),
                VersionNumber = 0,
                Biome = biome,
                Author = "Example Studio",
                Description = "A procedurally generated random map zone.",
            };

            map.ObjectData = new JObject();

            map.HeightmapData = heightmapData;

            // This preview comes from the unstitched heightmap; Stitch rebuilds it once the edges
            // are adjusted.
            map.EditorData.SmallPreviewImage = MapTools.CreateHeightmapTexture(map.HeightmapData);

            return map;
        }

	    /// <summary>
	    /// Regenerates the cell holding replaceMap with a fresh procedural map. The counter
	    /// advances exactly as in CreateWorld, so the cell gets its original seed, e.g. (1,2) gets
	    /// 1*5+2 = 7. Only the first matching cell changes and no stitching runs. An unmatched map
	    /// leaves the grid as it was.
	    /// </summary>
	    public static void ReplaceMapWithProceduralMap(Map replaceMap)
	    {
            int seed = 0;

            for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
            {
                if (_mapList[x, y] == replaceMap)
                {
                    var map = CreateProceduralMap(x, y, seed);
                    _mapList[x, y] = map;
                    return;
                }
                seed++;
            }
	    }

        /// <summary>
        /// Puts replacingMap into the first cell, in x-major order, whose entry compares equal to
        /// mapToReplace. If no cell matches, nothing changes.
        /// </summary>
        public static void ReplaceMap(Map mapToReplace, Map replacingMap)
        {
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 5; y++)
                {
                    if (_mapList[x, y] == mapToReplace)
                    {
                        _mapList[x, y] = replacingMap;
                        return;
                    }
                }
        }

        /// <summary>
        /// Discards the current grid, fills all 25 cells with seeds 0 to 24, then stitches
        /// neighbouring edges.
        /// </summary>
        public static void CreateWorld()
        {
            _mapList = new Map[5, 5];

            int seed = 0;

            for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
            {
                var map = CreateProceduralMap(x, y, seed);
                _mapList[x, y] = map;
                seed++;
            }

            Stitch();
        }

        /// <summary>
        /// Hands every cell's heightmap to the stitching plugin as one list, then copies the
        /// results back. Each patch is placed at (x*500-250, 0, y*500-250), so cell (0,0) sits at
        /// (-250, 0, -250) and cell (4,4) at (1750, 0, 1750). The biome is passed as its integer
        /// value. Every cell must hold a map here, because its fields are read directly.
        /// </summary>
        public static void Stitch()
        {
            var stitchingPatches = new List<TerrainStitcherPluginCS.StitchingPatch>();

            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    var map = _mapList[x, y];
                    var position = new Vector3(x * 500f - 250f, 0, y * 500f - 250f);
                    var mapPatch = new TerrainStitcherPluginCS.StitchingPatch(map.HeightmapData, position, (int)map.EditorData.Biome, x, y);
                    stitchingPatches.Add(mapPatch);
                }
            }

            TerrainStitcherPluginCS.StitchTerrainsStreamed(stitchingPatches);

            // Patches were added in x-major order, so index i walks that same order to pair each
            // stitched heightmap with its cell. Changing either loop order would swap terrains
            // between cells.
            int i = 0;
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    var map = _mapList[x, y];
                    map.HeightmapData = stitchingPatches[i].HeightMap;
                    // The preview is rebuilt because stitching changed the heights.
                    map.EditorData.SmallPreviewImage = MapTools.CreateHeightmapTexture(map.HeightmapData);
                    _mapList[x, y] = map;
                    i++;
                }
            }
        }

        /// <summary>
        /// Stitches first so the saved heightmaps have matching edges. It then writes the seed,
        /// then the maps, and returns the first failure. If the maps fail, the new seed file is
        /// already on disk.
        /// </summary>
        public static LoadingResult SaveWorld()
	    {
            Stitch();

	        var result = SaveWorldSeed();

	        if (result.Succeeded == false) return result;

	        result = SaveWorldMaps();

	        if (result.Succeeded == false) return result;

	        return new LoadingResult()
	        {
	            Succeeded = true,
	        };
	    }

	    /// <summary>
	    /// Creates the world folder if needed and overwrites the seed file. The bytes written
	    /// before the record add up to 17 (one byte plus four Int32 values). That is the exact
	    /// length LoadWorldSeed reads before checking the next two bytes for the value 8.
	    /// </summary>
	    private static LoadingResult SaveWorldSeed()
	    {
	        try
	        {
                Directory.CreateDirectory(WORLD_FOLDER_PATH);
                using (FileStream fileStream = new FileStream(WORLD_FOLDER_PATH + WORLD_SEED_FILENAME, FileMode.Create, FileAccess.ReadWrite))
                using (var writer = new BinaryWriter(fileStream))
                {
                    // Seed file layout: serialization header, typed Int32 record, end marker.
                    writer.Write((byte)0);
                    writer.Write(1);
                    writer.Write(-1);
                    writer.Write(1);
                    writer.Write(0);
                    writer.Write((byte)8);
                    writer.Write((byte)8);
                    // The seed follows those two bytes as a little-endian Int32. LoadWorldSeed
                    // never reads the final byte written after it.
                    writer.Write(StrandedWorld.WORLD_SEED);
                    writer.Write((byte)11);
                }

	            return new LoadingResult()
	            {
                    Message = "SaveWorldSeed:: Success.",
	                Succeeded = true
	            };
	        }
	        catch (Exception e)
	        {
	            var result = new LoadingResult()
	            {
	                Message = "SaveWorldSeed:: Error saving world seed: " + e.Message,
	                Succeeded = false
	            };
                UnityEngine.Debug.LogError(result.Message);
	            return result;
	        }
	    }

	    /// <summary>
	    /// Writes each cell into its x_y folder. For each cell it creates the folder, deletes every
	    /// existing subfolder through Maps.DeleteMapFolder, then saves the map. An exception stops
	    /// the loop, so earlier cells are already rewritten and later ones keep their old data.
	    /// </summary>
	    private static LoadingResult SaveWorldMaps()
	    {
	        try
	        {
	            for (int x = 0; x < 5; x++)
	            {
	                for (int y = 0; y < 5; y++)
	                {
	                    var mapFolder = WORLD_FOLDER_PATH + x + "_" + y + "/";

	                    // create map directory if it does not exist
	                    if (Directory.Exists(mapFolder) == false)
	                    {
	                        Directory.CreateDirectory(mapFolder);
	                    }
                        // Delete old data if it exists.
                        var subDirectories = Directory.GetDirectories(mapFolder);
                        Maps.DeleteMapFolder(subDirectories);

	                    // save map data to map directory
	                    Maps.SaveMap(_mapList[x, y], mapFolder);
	                }
	            }

	            return new LoadingResult()
	            {
	                Message = "SaveWorldMaps:: Success.",
	                Succeeded = true
	            };
	        }
	        catch (Exception e)
	        {
	            var result = new LoadingResult()
	            {
	                Message = "SaveWorld:: Error saving world: " + e.Message,
	                Succeeded = false
	            };
                UnityEngine.Debug.LogError(result.Message);
	            return result;
	        }
	    }

        /// <summary>
        /// Validation must pass before anything loads, and the seed must load before the maps.
        /// Failures from LoadWorldSeed or LoadWorldMaps are returned unchanged because those
        /// methods log them. A validation failure is wrapped in a new message and logged here.
        /// </summary>
        public static LoadingResult LoadWorld()
	    {
	        var loadingResult = ValidateWorldFolders();

	        if (loadingResult.Succeeded)
	        {

                loadingResult = LoadWorldSeed();

                if (loadingResult.Succeeded == false) return loadingResult;

	            loadingResult = LoadWorldMaps();

                if (loadingResult.Succeeded == false) return loadingResult;

	            return new LoadingResult()
	            {
	                Succeeded = true
	            };
	        }
	        var result = new LoadingResult()
	        {
	            Message = "World::LoadWorld:: Error validating world folder structure: " + loadingResult.Message,
	            Succeeded = false
	        };
            UnityEngine.Debug.LogError(result.Message);
	        return result;
	    }

	    /// <summary>
	    /// Reads the file written by SaveWorldSeed. The 17 header bytes are only checked for being
	    /// all present, then the next two bytes must each equal 8. The following Int32 goes to
	    /// StrandedWorld.SetWorldSeed as its decimal string, e.g. 12345 becomes "12345". A short or
	    /// mismatched file throws and becomes a failed result.
	    /// </summary>
	    private static LoadingResult LoadWorldSeed()
	    {
	        try
	        {
	            using (FileStream fileStream = new FileStream(WORLD_FOLDER_PATH + WORLD_SEED_FILENAME, FileMode.Open, FileAccess.Read))
	            using (var reader = new BinaryReader(fileStream))
	            {
	                var header = reader.ReadBytes(17);
	                var recordType = reader.ReadByte();
	                var primitiveType = reader.ReadByte();
	                if (header.Length != 17 || recordType != 8 || primitiveType != 8)
	                {
	                    throw new InvalidDataException("Invalid seed file.");
	                }
	                var deserializedInt = reader.ReadInt32();
                    StrandedWorld.SetWorldSeed(deserializedInt.ToString());
	            }

	            var result = new LoadingResult()
	            {
	                Message = "World::LoadWorldSeed:: Success.",
	                Succeeded = true
	            };
                UnityEngine.Debug.Log(result.Message);
	            return result;
	        }
	        catch (Exception e)
	        {
	            var result = new LoadingResult()
	            {
	                Message = "World::LoadWorld:: Error loading world seed: " + e.Message,
	                Succeeded = false
	            };
                UnityEngine.Debug.LogError(result.Message);
	            return result;
	        }
	    }

	    /// <summary>
	    /// Replaces the grid with a new empty one, then loads every subfolder of each x_y folder
	    /// into its cell. A failing map or an empty x_y folder is recorded in the message and
	    /// loading continues. The result can therefore list several problems while the grid keeps
	    /// null cells. If a cell has several subfolders, the last one loaded wins.
	    /// </summary>
	    private static LoadingResult LoadWorldMaps()
	    {
	        LoadingResult result = new LoadingResult()
	        {
	            Succeeded = true
	        };

	        try
	        {
	            _mapList = new Map[5, 5];

                for (int x = 0; x < 5; x++)
                for (int y = 0; y < 5; y++)
                {
                    var mapFolder = WORLD_FOLDER_PATH + x + "_" + y + "/";

                    // A missing x_y folder throws here and lands in the outer catch, which
                    // replaces any messages gathered so far.
                    var mapCoordDirs = Directory.GetDirectories(mapFolder);
                    foreach (string mapCoordDir in mapCoordDirs)
                    {
                        var mapCoord = Path.GetFileName(mapCoordDir);
                        var mapDir = mapFolder + mapCoord + "/";

                        try
                        {
                            var map = Maps.LoadMap(mapDir, mapCoord);
                            _mapList[x, y] = map;
                        }
                        catch (Exception e)
                        {
                            // Appending to the Message, which starts as null, works because string
                            // concatenation treats null as empty.
                            result.Message += "World::LoadWorldMaps:: Error loading map [" + mapCoord + "]:\n" + e.Message;
                            result.Succeeded = false;
                        }
                    }

                    if (mapCoordDirs.Length == 0)
                    {
                        result.Message += "World::LoadWorldMaps:: No map found in zone [" + x + "_" + y + "].\n";
                        result.Succeeded = false;
                    }
                }

                // The success text replaces the message only when every cell loaded, so
                // partial-failure details are kept.
                if (result.Succeeded)
	            {
	                result.Message = "World::LoadLocalMaps:: Success.";
	            }

                UnityEngine.Debug.Log(result.Message);
	            return result;
	        }
	        catch (Exception e)
	        {
	            result.Message = "World::LoadWorldMaps:: Error loading world maps: " + e.Message;
	            result.Succeeded = false;
                UnityEngine.Debug.LogError(result.Message);
	            return result;
	        }
	    }

	    /// <summary>
	    /// Reads a 513x513 raw heightmap of 16-bit little-endian samples and returns heights scaled
	    /// into 0 to 1. If the file cannot be opened or read, the error is logged and an all-zero
	    /// array is returned.
	    /// </summary>
	    public static float[,] ImportHeightmapFromRawFile(string path)
        {
            var textData = new float[513, 513];

            var chunk_size = 513 * 513;
            // Two bytes per sample: 513*513*2 = 526338 bytes.
            chunk_size *= 2;

            var fileData = new byte[chunk_size];
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // If the file is shorter than this, the rest of the buffer stays zero and
                    // decodes as height 0.
                    try { fileStream.Read(fileData, 0, chunk_size); }
                    catch (ArgumentException) { throw new Exception("Error raw heightmap import."); }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("World::ImportHeightmapFromRawFile:: " + e.Message);
                return textData;
            }

            int textDataCounter = 0;
            for (int i = 0; i < 513; i++)
            {
                for (int j = 0; j < 513; j++)
                {
                    // The low byte comes first: bytes 0 and 128 give 0 + 128*256 = 32768, which
                    // scales to about 0.5.
                    var u = fileData[textDataCounter++] + (fileData[textDataCounter++] * 256f);

                    // Rows are flipped, so the first row in the file lands in row 512 and the last
                    // in row 0.
                    textData[513 - i - 1, j] = (u / 65535f);
                }
            }
            return textData;
        }
	}
}
