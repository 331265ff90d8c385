using Prinelix.Terrain;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LE_LevelEditor
{
    /// <summary>
    /// The game's addition to the level editor: the one zone tile of the editor level, either a
    /// random island for a new map or the heights of the map being edited.
    /// </summary>
    public class LE_ZoneTileGenerator : Singleton<LE_ZoneTileGenerator>
    {
        public Terrain terrain;

        public void GenerateRandomIsland()
        {
            float[,] heights = WorldTools.GenerateZoneHeightmap(Zone.BiomeType.ISLAND, Random.Range(0, int.MaxValue));
            terrain.terrainData.SetHeights(0, 0, heights);
        }

        public void LoadMap(Map map)
        {
            terrain.terrainData.SetHeights(0, 0, map.HeightmapData);
        }
    }
}
