// The world of level 2: StrandedWorld with its 25 zones, each a Terrain with its TerrainData.
using UnityEngine;

namespace Host
{
    public static class WorldRig
    {
        public static void Build()
        {
        }
    }
}
