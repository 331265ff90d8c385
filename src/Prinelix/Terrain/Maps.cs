/*
 * Stores maps on disk and keeps the list of maps loaded from the local maps folder. Each map lives
 * in a folder named MAP_ plus its formatted id, holding three files: editor data written with
 * BinaryFormatter, object data as JSON text, and a 513 by 513 heightmap of 16-bit values. SaveMap
 * and LoadMap handle these files in the same order, logging and rethrowing the first failure.
 * LoadLocalMaps rebuilds the list by validating and loading each subfolder, and deletion clears a
 * folder's files before removing the folder itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Terrain
{
    public static class Maps
    {
        public static readonly string MAPS_FOLDER_PATH = Application.dataPath + "/Data/Editor/Maps/";
        public const string MAP_EXTENSION = ".map";
        public const string MAP_EDITOR_SUFFIX = "_EDITOR";
        public const string MAP_OBJECT_SUFFIX = "_OBJECT";
        public const string MAP_HEIGHT_SUFFIX = "_HEIGHT";
        public const string MAP_PREFIX = "MAP_";
        public const string MAP_PROCEDURAL_ID = "INTERNAL_PROCEDURAL";
        public const string MAP_STATUS_CURRENT = "Current Version";
        public const string MAP_STATUS_OLDER = "Older Version";
        public const string MAP_STATUS_UNAVAILABLE = "Unavailable (No longer on disk)";

        /// <summary>
        /// LoadLocalMaps clears and refills this same list instead of replacing it. Callers see it
        /// only as an enumerable.
        /// </summary>
        private static List<Map> _mapList;
        public static IEnumerable<Map> MapList => _mapList;

        static Maps()
        {
            _mapList = new List<Map>();

            // This is set in the static constructor, so it is in place before any formatter in
            // this class runs.
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }

        /// <summary>
        /// Returns true when no folder named MAP_ plus the formatted name exists under the maps
        /// folder.
        /// </summary>
        public static bool ValidateMapName(string mapName)
        {
            if (Directory.Exists(MAPS_FOLDER_PATH + MAP_PREFIX + MapTools.FormatNameForSave(mapName)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A folder counts as a map only when all three files exist, each named after the folder
        /// plus a suffix, as SaveMap writes them.
        /// </summary>
        public static bool ValidateMapFolder(string mapPath, string mapName)
        {
            if (File.Exists(mapPath + mapName + MAP_EDITOR_SUFFIX + MAP_EXTENSION) 
                && File.Exists(mapPath + mapName +MAP_OBJECT_SUFFIX + MAP_EXTENSION) 
                && File.Exists(mapPath + mapName + MAP_HEIGHT_SUFFIX + MAP_EXTENSION)) 
            {
                return true;
            }
            return false;
        }

        public static void SaveMap(Map map, string path)
        {
            // The folder and files are named from the id rather than the display name, so a
            // renamed map keeps the same folder.
            string mapName = MAP_PREFIX + MapTools.FormatNameForSave(map.EditorData.Id);
            string fileName = path + mapName + "/" + mapName;
            string directory = path + mapName;

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            try
            {
                using (FileStream file = new FileStream(fileName + MAP_EDITOR_SUFFIX + MAP_EXTENSION, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(file, map.EditorData);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::SaveMap:: Error saving map editor data: " + e.Message);
                // Each section rethrows after logging. A failure here stops the later files from
                // being written, while earlier ones stay on disk.
                throw;
            }

            try
            {
                // Create truncates any existing file before the JSON text is written.
                using (FileStream file = new FileStream(fileName + MAP_OBJECT_SUFFIX + MAP_EXTENSION, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (StreamWriter writer = new StreamWriter(file))
                    {
                        writer.Write(map.ObjectData.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::SaveMap:: Error saving map object data: " + e.Message);
                throw;
            }

            try
            {
                // 513 × 513 values of two bytes each are written row by row, with y outer and x
                // inner, making 526338 bytes.
                using (FileStream file = new FileStream(fileName + MAP_HEIGHT_SUFFIX + MAP_EXTENSION, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    using (BinaryWriter writer = new BinaryWriter(file))
                    {
                        for (int y = 0; y < 513; y++)
                        {
                            for (int x = 0; x < 513; x++)
                            {
                                // Values are clamped into 0..1 in the map's own array, so saving
                                // also alters HeightmapData.
                                if (map.HeightmapData[y, x] > 1)
                                {
                                    map.HeightmapData[y, x] = 1;
                                }
                                if (map.HeightmapData[y, x] < 0)
                                {
                                    map.HeightmapData[y, x] = 0;
                                }
                                // Each value is scaled to the full ushort range and truncated: 1
                                // becomes 65535 and 0.5 becomes 32767.
                                ushort shortHeight = (ushort)(map.HeightmapData[y, x] * 65535);
                                writer.Write(shortHeight);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::SaveMap:: Error saving map heightmap data: " + e.Message);
                throw;
            }
        }

        public static Map LoadMap(string mapPath, string mapName)
        {
            Map map = new Map();

            try
            {
                using (FileStream file = new FileStream(mapPath + mapName + MAP_EDITOR_SUFFIX + MAP_EXTENSION, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder limits what the formatter may create to MapEditorData and its
                    // biome enum; any other type fails the load.
                    formatter.Binder = new MapEditorDataBinder();
                    MapEditorData editorData = (MapEditorData)formatter.Deserialize(file);

                    map.EditorData = editorData;

                    // LoadImage resizes the 1 by 1 placeholder to the stored image's dimensions.
                    Texture2D previewImage = new Texture2D(1, 1);
                    previewImage.LoadImage(map.EditorData.LargePreviewImageBytes);
                    previewImage.wrapMode = TextureWrapMode.Clamp;
                    map.EditorData.LargePreviewImage = previewImage;

                    map.EditorData.Valid = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::LoadMap:: Error loading map editor data: " + e.Message);
                throw;
            }

            try
            {
                using (FileStream file = new FileStream(mapPath + mapName + MAP_OBJECT_SUFFIX + MAP_EXTENSION, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(file))
                    {
                        try
                        {
                            JObject objectData = new JObject(reader.ReadToEnd());
                            map.ObjectData = objectData;
                        }
                        catch (JSerializerException e)
                        {
                            // A parse failure is logged here and again by the outer handler before
                            // it reaches the caller.
                            Debug.LogError(e.Message);
                            throw;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::LoadMap:: Error loading map object data: " + e.Message);
                throw;
            }

            try
            {
                using (FileStream file = new FileStream(mapPath + mapName + MAP_HEIGHT_SUFFIX + MAP_EXTENSION, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(file))
                    {
                        reader.BaseStream.Seek(0, SeekOrigin.Begin);

                        // Reads back the layout SaveMap writes. Each value divided by 65535
                        // returns to 0..1, so 32767 becomes about 0.49999.
                        float[,] heightmap = new float[513, 513];

                        for (int y = 0; y < 513; y++)
                        {
                            for (int x = 0; x < 513; x++)
                            {
                                heightmap[y, x] = (float)reader.ReadUInt16() / (float)65535;
                            }
                        }

                        map.HeightmapData = heightmap;

                        map.EditorData.SmallPreviewImage = MapTools.CreateHeightmapTexture(heightmap);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::LoadMap:: Error loading map heightmap data: " + e.Message);
                throw;
            }

            return map;
        }

        public static LoadingResult LoadLocalMaps()
        {
            // Starts as success. Each failed folder flips it and appends to Message, and the log
            // call prints the whole accumulated text each time.
            LoadingResult result = new LoadingResult() { Succeeded = true};

            // The list is emptied first, so a failed scan leaves it holding only the maps loaded
            // before the failure.
            _mapList.Clear();

            try
            {
                string[] localMaps = Directory.GetDirectories(MAPS_FOLDER_PATH);

                foreach (var map in localMaps)
                {
                    // The folder name doubles as the file name stem that ValidateMapFolder and
                    // LoadMap expect.
                    string fileName = Path.GetFileName(map);
                    string filePath = MAPS_FOLDER_PATH + fileName + "/";
                    if (ValidateMapFolder(filePath, fileName))
                    {
                        // A broken map is recorded and skipped so the rest still load.
                        try
                        {
                            Map localMap = LoadMap(filePath, fileName);
                            _mapList.Add(localMap);
                        }
                        catch (Exception e)
                        {
                            result.Message += "Map::LoadLocalMaps:: Error loading local map [" + fileName + "]: \n" + e.Message;
                            result.Succeeded = false;
                            Debug.LogError(result.Message);
                        }
                    }
                    else
                    {
                        result.Message += "Map::LoadLocalMaps:: Error loading local map [" + fileName + "]: Not all files were found.\n";
                        result.Succeeded = false;
                        Debug.LogError(result.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while listing the folders, such as a missing maps folder, replaces any
                // message gathered so far.
                result.Message = "Map::LoadLocalMaps:: Error loading local maps: " + e.Message;
                result.Succeeded = false;
                Debug.LogError(result.Message);
                return result;
            }
            return result;
        }

        public static void DeleteMap(Map map)
        {
            // Uses the same folder naming as SaveMap with the default maps folder.
            string mapFolder = MAPS_FOLDER_PATH + MAP_PREFIX + MapTools.FormatNameForSave(map.EditorData.Id);

            DeleteMapFolder(new string[]{ mapFolder });
        }

        /// <summary>
        /// Files are removed first because a non-recursive Directory.Delete needs an empty folder,
        /// and it still fails if subfolders remain. Errors are logged and not rethrown, and the
        /// first failure ends the loop.
        /// </summary>
        public static void DeleteMapFolder(string[] folder)
        {
            try
            {
                foreach (var directoryName in folder)
                {
                    DeleteFilesInFolder(directoryName);
                    Directory.Delete(directoryName);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::DeleteMapFolder:: Error deleting map folder: " + e.Message);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, and any file left behind makes the following
        /// Directory.Delete fail.
        /// </summary>
        private static void DeleteFilesInFolder(string folder)
        {
            try
            {
                string[] files = Directory.GetFiles(folder);

                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Map::DeleteFilesInFolder:: Error deleting files in folder: " + e.Message);
            }
        }

        /// <summary>
        /// Matches on the full type name only, ignoring the assembly name, and throws for any type
        /// other than the two listed.
        /// </summary>
        private sealed class MapEditorDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(MapEditorData).FullName)
                {
                    return typeof(MapEditorData);
                }
                if (typeName == typeof(Zone.BiomeType).FullName)
                {
                    return typeof(Zone.BiomeType);
                }
                throw new SerializationException("Unexpected type in map editor data: " + typeName);
            }
        }
    }

    /// <summary>
    /// Outcome of LoadLocalMaps. Message stays null when every folder loads.
    /// </summary>
    public class LoadingResult
    {
         public bool Succeeded;
         public string Message;
    }
}
