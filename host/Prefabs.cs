// The prefabs that src/Resources/Prefabs/Prefabs lists, built from the game's components (Unity's prefab assets).
using UnityEngine;

namespace Host
{
    public static class PrefabRigs
    {
        public static void Register()
        {
            WorldPrefabs.Register();
            GamePrefabs.Register();
            CreaturePrefabs.Register();
            GatherPrefabs.Register();
            CraftPrefabs.Register();
            ItemPrefabs.Register();
            WaterPrefabs.Register();
            FarmPrefabs.Register();
        }
    }
}
