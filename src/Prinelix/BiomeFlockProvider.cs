/*
 * Supplies the flock list for wherever the player currently is, read from the StrandedWorld
 * singleton's current zone. Start subscribes to BiomeChanged and OnDestroy unsubscribes, each only
 * if the singleton exists at that moment. Flocks come from a cache keyed by zone name or from the
 * serialized per-biome table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Zone;
namespace Prinelix
{
    public class BiomeFlockProvider : FlockProvider
    {
        private StrandedWorld _strandedWorld;
        [SerializeField]
        private Dictionary<BiomeType, List<FlockData>> _biomeFlocks;
        
        private string _previousZoneName;

        private Dictionary<string, List<FlockData>> _cachedFlocks = new Dictionary<string, List<FlockData>>();

        void Start ()
        {
            if (Singleton<StrandedWorld>.Instance)
            {
                _strandedWorld = Singleton<StrandedWorld>.Instance;
                _strandedWorld.BiomeChanged += this.StrandedWorld_BiomeChanged;
            }
        }

        void OnDestroy ()
        {
            if (Singleton<StrandedWorld>.Instance)
            {
                Singleton<StrandedWorld>.Instance.BiomeChanged -= this.StrandedWorld_BiomeChanged;
            }
        }

        void StrandedWorld_BiomeChanged()
        {
            if (_previousZoneName != null && _cachedFlocks.ContainsKey(_previousZoneName))
            {
                foreach (FlockData flockData in _cachedFlocks[_previousZoneName])
                {
                }
            }
        }

        /// <summary>
        /// A cached entry for the current zone name wins over the biome table; with no cache entry,
        /// the biome indexer throws KeyNotFoundException if the current biome has no list.
        /// </summary>
        public override IList<FlockData> GetFlocks()
        {
            // If this zone's flocks are cached, use them
            if (_cachedFlocks.ContainsKey(_strandedWorld.CurrentZone.ZoneName))
            {
                return _cachedFlocks[_strandedWorld.CurrentZone.ZoneName];
            }
            return _biomeFlocks[_strandedWorld.CurrentZone.Biome];
        }

        /// <summary>
        /// Flattens every biome's lists into one lookup by species; Add throws ArgumentException if
        /// a species appears twice, even in different biomes.
        /// </summary>
        public IDictionary<FlockSpecies, FlockData> GetFlockData()
        {
            var flocks = new Dictionary<FlockSpecies, FlockData>();
            foreach (KeyValuePair<BiomeType, List<FlockData>> kvp in _biomeFlocks)
            {
                foreach (FlockData data in kvp.Value)
                {
                    flocks.Add(data.Species, data);
                }
            }

            return flocks;
        }
    }
}
