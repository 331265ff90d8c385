/*
 * Picks a biome from a roll seeded by WorldSeed minus Seed when BiomeIn is RANDOM.
 */
using System;
using UnityEngine;
using Prinelix.Terrain;
using Prinelix.Serialization.Json;

namespace Prinelix.Threading
{
    public class GenTask : ThreadedTask
    {
        public int WorldSeed;
        public int Seed;

        protected override void ThreadFunction()
        {
            // The same WorldSeed and Seed pair gives the same roll on the same runtime.
            System.Random r = new System.Random(WorldSeed - Seed);

            // Next(0, 100) yields 0..99. With four equal shares, 75 and up gives ISLAND, 50 and up
            // SHALLOW, 25 and up MEDIUM, and the rest DEEP_SEA, so a roll of 60 gives SHALLOW.
            int random = r.Next(0, 100);

            float chanceOfIsland = 25;
            float chanceOfShallow = 25;
            float chanceOfMedium = 25;
            float chanceOfDeepSea = 25;

            if (BiomeIn == Zone.BiomeType.RANDOM)
            {
                if (random >= 100 - chanceOfIsland)
                {
                    BiomeOut = Zone.BiomeType.ISLAND;
                }
                else if (random >= 100 - (chanceOfIsland + chanceOfShallow))
                {
                    BiomeOut = Zone.BiomeType.SHALLOW;
                }
                else if (random >= 100 - (chanceOfIsland + chanceOfShallow + chanceOfMedium))
                {
                    BiomeOut = Zone.BiomeType.MEDIUM;
                }
                else if (random >= 100 - (chanceOfIsland + chanceOfShallow + chanceOfMedium + chanceOfDeepSea))
                {
                    BiomeOut = Zone.BiomeType.DEEP_SEA;
                }
            }

            if (BiomeIn == Zone.BiomeType.RANDOM)
            {
                ErrorMessages += "Biome Error:: Biome is Random.\n";
            }
        }

        public Zone.BiomeType BiomeIn;
        /// <summary>
        /// This is left unchanged when BiomeIn is anything but RANDOM.
        /// </summary>
        public Zone.BiomeType BiomeOut;

        private string ErrorMessages;
    }

}
