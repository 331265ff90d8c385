/*
 * Serializable holders for one map. Map groups editor metadata, object data as JSON and a
 * heightmap, while MapEditorData carries the descriptive fields written by BinaryFormatter.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Prinelix.Serialization.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Prinelix.Terrain
{
    [Serializable]
    public class Map
    {
        public MapEditorData EditorData;
        public JObject ObjectData;
        public float[,] HeightmapData;

        public Map()
        {
            EditorData = new MapEditorData();
        }
    }

    [Serializable]
    public class MapEditorData
    {
        public byte[] LargePreviewImageBytes;

        /// <summary>
        /// These fields are skipped by serialization and rebuilt after loading.
        /// </summary>
        [NonSerialized] public Texture2D LargePreviewImage;
        [NonSerialized] public Texture2D SmallPreviewImage;
        [NonSerialized] public bool Valid = true;

        /// <summary>
        /// A fresh id and creation date are taken each time an instance is constructed.
        /// </summary>
        public string Id = Guid.NewGuid().ToString();
        public int VersionNumber = 0;
        public Zone.BiomeType Biome = Zone.BiomeType.ISLAND;
        public string Name = "NEW MAP";
        public string Author = "Harbor Works";
        public string Description = "A short description goes here.";
        public string DateCreated = DateTime.Now.ToShortDateString();
        public string DateEdited = "--";
        public string DateAdded = "--";
        public string Status = "--";

    }
}
