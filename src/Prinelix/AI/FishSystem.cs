/*
 * Keeps pooled fish instances per species and fills each biome's fish populations from those pools
 * as the player moves between biomes. When the world is generated, the configured biome lists
 * become a lookup, a pool is built for each species, the current biome is filled, the other biomes
 * are staged, and a repeating top-up starts. On each biome change, the current and previous biomes
 * are updated first, and then shared species are moved across, species the new biome lacks are
 * pooled, and new species are drawn from the pool. All of this works on shared state: the
 * per-biome population lists, the species lookups, the pools and the two biome fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

namespace Prinelix.AI
{
    /// <summary>
    /// Singleton component that owns every fish instance it creates, either active under its own
    /// transform or parked inactive under the pooled parent.
    /// </summary>
    public class FishSystem : Singleton<FishSystem>
    {
        /// <summary>
        /// Species values are the keys for pools, prefabs and per-biome lookups, so each species
        /// has exactly one pool.
        /// </summary>
        public enum FishSpecies
        {
            ARCHER,
            SARDINE,
            PILCHARD,
            COD,
            DISUCS,
            CLOWN_TRIGGERFISH,
            BASS,
            ROCKFISH,
            ANGELFISH,
            CICHLID,
            TANG,
            GRUNT,
            UNICORNFISH,
            SUNFISH,
            BUTTERFLYFISH,
            FRONTOSA,
            JELLYFISH,
            LIONFISH,
        }
        
        /// <summary>
        /// Inspector configuration: one entry per biome listing the species populations that should
        /// live there.
        /// </summary>
        [Serializable]
        public class BiomePopulation
        {
            public string             Name;
            public Zone.BiomeType     Biome;
            public List<FishPopulation> FishSpecies;
        }

        [Serializable]
        public class FishPopulation
        {
            public Fish       FishComponent;
            /// <summary>
            /// Target number of live fish for this species in this biome; pool sizing, top-ups and
            /// transfers all aim for this count.
            /// </summary>
            public int        MaxPopulation;
            /// <summary>
            /// Live fish currently counted for this population; each fish added here also gets this
            /// list as its Population.
            /// </summary>
            public List<Fish> ActiveFish;
        }

        /// <summary>
        /// Player transform captured in Start; Update reads it every frame, so it must be set
        /// before the first Update.
        /// </summary>
        private Transform _player;
        
        /// <summary>
        /// Copied onto each fish at creation together with the collision layer mask below.
        /// </summary>
        [SerializeField] private int               _width;
        [SerializeField] private LayerMask         _fishCollisionDetectionLayerMask;
        [SerializeField] private Transform         _pooledParent;
        /// <summary>
        /// Seconds between the repeating top-up calls that CreateFishPopulation schedules.
        /// </summary>
        [SerializeField] private float             _populationCheckInterval = 1f;
        /// <summary>
        /// When true, PopFish instantiates a new fish from the species prefab once that species'
        /// pool is empty.
        /// </summary>
        [SerializeField] private bool              _allowPoolGrowth;
        [SerializeField] private List<BiomePopulation> _biomePopulations;

        /// <summary>
        /// Only written by UpdateBiomeSpecies.
        /// </summary>
        private List<FishPopulation>                                    _validSpecies;
        /// <summary>
        /// Per biome, maps species to the population entry for that biome; the biome-change logic
        /// reads it to test which species two biomes share.
        /// </summary>
        private Dictionary<Zone.BiomeType, Dictionary<FishSpecies, FishPopulation>> _biomesSpeciesLookup                 = new Dictionary<Zone.BiomeType, Dictionary<FishSpecies, FishPopulation>>();
        /// <summary>
        /// Per biome, the configured population lists, keyed by biome and holding the same list
        /// objects as the inspector data.
        /// </summary>
        private Dictionary<Zone.BiomeType, List<FishPopulation>>                    _actualFish                          = new Dictionary<Zone.BiomeType, List<FishPopulation>>();
        /// <summary>
        /// Inactive fish waiting for reuse, one stack per species; it is created once in CreatePool
        /// and PopFish throws for a species without a stack.
        /// </summary>
        private Dictionary<FishSpecies, Stack<Fish>>                                _fishPool                            = new Dictionary<FishSpecies, Stack<Fish>>();
        /// <summary>
        /// Prefab per species, filled in CreateFishPopulation and used only when the pool is
        /// allowed to grow.
        /// </summary>
        private Dictionary<FishSpecies, Fish>                                       _speciesPrefabs                      = new Dictionary<FishSpecies, Fish>();
        /// <summary>
        /// Biome before the last UpdateBiome call; the transfer and pooling logic reads populations
        /// from here.
        /// </summary>
        private Zone.BiomeType                                                      _previousBiome;
        private Zone.BiomeType                                                      _currentBiome;

        public IDictionary<Zone.BiomeType, Dictionary<FishSpecies, FishPopulation>> BiomesSpeciesLookup { get { return _biomesSpeciesLookup; } }
        public IDictionary<Zone.BiomeType, List<FishPopulation>>                    ActualFish { get { return _actualFish; } }
        
        #region Private Methods
        
        /// <summary>
        /// UpdateBiome is subscribed before CheckAndCreateFishPopulation, and multicast delegates
        /// run in subscription order, so the biome fields are already updated when the transfer
        /// logic runs.
        /// </summary>
        void Awake()
        {
            if (StrandedWorld.Instance)
            {
                StrandedWorld.Instance.WorldGenerated += this.CreateFishPopulation;
                StrandedWorld.Instance.BiomeChanged += this.UpdateBiome;
                StrandedWorld.Instance.BiomeChanged += this.CheckAndCreateFishPopulation;
            }
        }

        void Start()
        {
            // Requires a PlayerMovement instance to exist by Start.
            _player = PlayerMovement.Instance.transform;
        }

        void OnDestroy()
        {
            if (StrandedWorld.Instance)
            {
                StrandedWorld.Instance.WorldGenerated -= this.CreateFishPopulation;
                StrandedWorld.Instance.BiomeChanged -= this.UpdateBiome;
                StrandedWorld.Instance.BiomeChanged -= this.CheckAndCreateFishPopulation;
            }
        }

        void Update()
        {
            // Follows the player horizontally while clamping height to at most 0, so a player at y
            // 3 puts the system at y 0, and a player at y -4 puts it at y -4.
            var falseYPos = _player.position;
            if (falseYPos.y > 0) { falseYPos.y = 0; }
            else { falseYPos.y = Mathf.Min(0, falseYPos.y); }   
            this.transform.position = falseYPos;
        }

        /// <summary>
        /// This method converts the serializable list to a dictionary
        /// </summary>
        private void DeserializeBiomePopulations()
        {
            // Dictionary.Add throws if two inspector entries share a biome, so each biome may
            // appear only once.
            foreach (var biome in this._biomePopulations)
            {
                this._actualFish.Add(biome.Biome, biome.FishSpecies);
            }
        }

        /// <summary>
        /// This method instantiates a new fish and populates the pool of available fish. This should no longer be called once the total prespecified number is reached
        /// </summary>
        private void CreatePool()
        {
            // Get the largest population of each species across all biomes
            _actualFish.Slinq()
                       .Select(biome => biome.Value)
                       .SelectMany(fishPop => fishPop.Slinq().Select(fish => new
                        {
                            Species = fish.FishComponent.Species,
                            Prefab  = fish.FishComponent,
                            Count   = fish.MaxPopulation
                        }))
                       .GroupBy(fishSettings => fishSettings.Species)
                       .Select(fishSettings => fishSettings.values.OrderByDescending(poo => poo.Count).First())
                       .ForEach(fishSettings =>
                        {
                            // Earlier in this chain, species are grouped across all biomes and the
                            // entry with the largest MaxPopulation wins, so a species set to 10 in
                            // one biome and 25 in another gets a pool of 25 instances.
                            var fishPool = new Stack<Fish>();

                            for (int i = 0; i < fishSettings.Count; i++)
                            {
                                // The new fish is parented under this transform at creation, then
                                // disabled and moved under the pooled parent.
                                var fish = this.CreateFishFromPrefab(fishSettings.Prefab);
                                fish.gameObject.SetActive(false);
                                fish.transform.parent = _pooledParent;
                                fishPool.Push(fish);
                            }
                            // Add throws if a pool already exists, so CreatePool runs only once,
                            // from CreateFishPopulation.
                            _fishPool.Add(fishSettings.Species, fishPool);
                       });           
        }

        /// <summary>
        /// This method disables the fish and sets its parent to the pooled parent
        /// </summary>
        /// <param name="fish"></param>
        public void PoolFish(Fish fish)
        {
            fish.gameObject.SetActive(false);
            fish.transform.parent = _pooledParent;
            // The fish is only pushed onto the pool; removing it from its ActiveFish list is left
            // to the caller, which clears that list afterwards.
            _fishPool[fish.Species].Push(fish);
        }

        /// <summary>
        /// This method pops a fish out of the pool and returns it (and create a new fish if allowed to grow the pool) 
        /// </summary>
        /// <returns></returns>
        public Fish PopFish(FishSpecies species)
        {
            // Indexing throws KeyNotFoundException for a species that got no pool in CreatePool.
            if (_fishPool[species].Count > 0)
            {
                var fish = _fishPool[species].Pop();
                fish.gameObject.SetActive(true);
                // Reused fish are reactivated under this transform, the same parent that freshly
                // instantiated fish get.
                fish.transform.parent = this.transform;
                return fish;
            }
            else if (this._allowPoolGrowth)
            {
                // Growth needs a registered prefab, and _speciesPrefabs is filled only in
                // CreateFishPopulation, so growth is unavailable before that runs.
                if (this._speciesPrefabs.ContainsKey(species))
                {
                    return this.CreateFishFromPrefab(this._speciesPrefabs[species]);
                }

            }
            // Null means the pool is empty and growth is off or no prefab is known; callers in the
            // top-up and transfer paths stop adding when they get it.
            return null;
        }

        public void CreateFish()
        {
        }

        /// <summary>
        /// This method creates a fish from a prefab passed into it.
        /// </summary>
        private Fish CreateFishFromPrefab(Fish prefab)
        {
            // Every fish, pooled or grown, is created here, so the configured width, layer mask
            // and the Initialize back-reference are applied uniformly.
            var instantiatedFish = (Fish)Instantiate(prefab);
            instantiatedFish.transform.parent = this.transform;
            instantiatedFish.Width = this._width;
            instantiatedFish.Layermask = this._fishCollisionDetectionLayerMask;
            instantiatedFish.Initialize(this);
            return instantiatedFish;
        }

        /// <summary>
        /// This method is called to populate all fish after the world is generated. This method sets up the pool and the initial populations for each fish type
        /// </summary>
        public void CreateFishPopulation()
        {
            // Sets the current biome from the world before anything reads it; the previous biome
            // takes the enum default at this point.
            this.UpdateBiome();

            // deserialize and create the biome lookup
            this.DeserializeBiomePopulations();

            // Create the fish pool
            this.CreatePool();

            // Get the fish population for the current zone
            if (!this._biomesSpeciesLookup.ContainsKey(this._currentBiome))
            {
                this._biomesSpeciesLookup.Add(this._currentBiome, new Dictionary<FishSpecies, FishPopulation>());
            }

            // Throws KeyNotFoundException if the starting biome has no inspector entry.
            foreach (var fishPop in _actualFish[_currentBiome])
            {
                // Create the fish for this biome
                for (int i = 0; i < fishPop.MaxPopulation; i++)
                {
                    // No null check is needed because each species' pool was sized to its largest
                    // MaxPopulation across biomes, which covers this biome's count.
                    var fish = this.PopFish(fishPop.FishComponent.Species);
                    fish.Population = fishPop.ActiveFish;
                    fishPop.ActiveFish.Add(fish);
                }

                // Stage the fish pop into the dictionary lookup as it will be used later on.
                this._biomesSpeciesLookup[_currentBiome].Add(fishPop.FishComponent.Species, fishPop);
                // Add throws if a species appears twice in the starting biome's list.
                _speciesPrefabs.Add(fishPop.FishComponent.Species, fishPop.FishComponent);
            }

            // Repeat for other fish
            _actualFish.Slinq()
                       .Where(biome => biome.Key != _currentBiome)
                       .ForEach(biome =>
                        {
                            // Other biomes get only lookup and prefab entries, not live fish; fish
                            // for them are created or moved when the player enters them.
                            if (!this._biomesSpeciesLookup.ContainsKey(biome.Key))
                            {
                                _biomesSpeciesLookup.Add(biome.Key, new Dictionary<FishSpecies, FishPopulation>());
                            }

                            foreach (var fishPop in biome.Value)
                            {
                                // Stage all fish into the dictionary lookup so we have a current reference to a fish that will need populating
                                //      but don't do anything beyond creating the reference
                                if (!this._biomesSpeciesLookup[biome.Key].ContainsKey(fishPop.FishComponent.Species))
                                {
                                    this._biomesSpeciesLookup[biome.Key].Add(fishPop.FishComponent.Species, (FishPopulation) null);
                                }

                                if (!this._speciesPrefabs.ContainsKey(fishPop.FishComponent.Species))
                                {
                                    this._speciesPrefabs.Add(fishPop.FishComponent.Species, null);
                                }

                                // Keys are added with null values if missing and then assigned, so
                                // a species listed twice in one biome keeps its last entry.
                                this._biomesSpeciesLookup[biome.Key][fishPop.FishComponent.Species] = fishPop;
                                this._speciesPrefabs[fishPop.FishComponent.Species] = fishPop.FishComponent;
                            }
                        });

            if (StrandedWorld.Instance)
            {
            }

            // Calls CheckFishPopulation by name immediately and then every
            // _populationCheckInterval seconds for the life of the component.
            InvokeRepeating("CheckFishPopulation", 0f, this._populationCheckInterval);
        }

        /// <summary>
        /// This method periodically tops up the fish populations of the current biome.
        /// </summary>
        private void CheckFishPopulation()
        {
            // Adds at most one fish per under-filled population per call, so with a 1 second
            // interval, a population at 2 of 5 needs three calls to fill.
            _actualFish[_currentBiome].Slinq()
                                      .Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation)
                                      .ForEach(fishPop =>
                                       {
                                           var fish = this.PopFish(fishPop.FishComponent.Species);
                                           // Skips this population for this call when the pool is
                                           // exhausted and cannot grow; the next call tries again.
                                           if (fish == null) { return; }
                                           fish.Population = fishPop.ActiveFish;
                                           fishPop.ActiveFish.Add(fish);
                                       });
        }

        #endregion
        
        #region Public Methods

        // this handles when the player moves between biomes/zones
        private void CheckAndCreateFishPopulation()
        {
            // Nothing to move when the biome did not actually change.
            if (this._currentBiome == this._previousBiome)
            {
                return;
            }

            // Species present in both biomes keep their live fish by moving them into the new
            // biome's population; this needs both biomes to be in the lookups.
            _actualFish[_currentBiome].Slinq()
                                      .Where(fishPop => this._biomesSpeciesLookup[this._previousBiome].ContainsKey(fishPop.FishComponent.Species))
                                      .ForEach(fishPop => TransferFishPopulation(fishPop, true));

            // Species of the previous biome that the new biome lacks go back to the pool.
            _actualFish[_previousBiome].Slinq()
                                       .Where(fishPop => !this._biomesSpeciesLookup[this._currentBiome].ContainsKey(fishPop.FishComponent.Species))
                                       .ForEach(fishPop =>
                                        {
                                            // Pools every live fish of a species the new biome
                                            // does not list, then clears the list, since PoolFish
                                            // does not touch it.
                                            foreach (var pooled in fishPop.ActiveFish)
                                            {
                                                this.PoolFish(pooled);
                                            }
                                            fishPop.ActiveFish.Clear();
                                        });

            // Species new to this biome are filled straight from the pool, because there are no
            // fish to move for them.
            _actualFish[_currentBiome].Slinq()
                                      .Where(fishPop => !this._biomesSpeciesLookup[this._previousBiome].ContainsKey(fishPop.FishComponent.Species))
                                      .Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation)
                                      .ForEach(fishPop =>
                                       {
                                           // The shortfall, for example MaxPopulation 8 with 3
                                           // active gives 5 pops, ending early if the pool runs
                                           // dry.
                                           var fishToAdd = fishPop.MaxPopulation - fishPop.ActiveFish.Count;
                                           for (int i = 0; i < fishToAdd; i ++)
                                           {
                                               var fish = PopFish(fishPop.FishComponent.Species);
                                               if (fish == null) { break; }
                                               fish.Population = fishPop.ActiveFish;
                                               fishPop.ActiveFish.Add(fish);
                                           }
                                       });
        }

        // This method simply moves fish from one zone to another.
        private void TransferFishPopulation(FishPopulation fishPop, bool repopulate = true)
        {
            // Counts the fish the previous biome currently holds for this species; they are the
            // first source for filling the new population.
            var prevPopCount = _biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish.Count; // Get the previous biomes population for this species.
            // With repopulate, the need is the new population's shortfall; otherwise a single fish
            // is requested.
            var currentPopCount = repopulate? (fishPop.MaxPopulation - fishPop.ActiveFish.Count) : 1;
            var maxPoolCount = 0;
            var needsPooling = false;

            // maxPoolCount is the part of the need that the previous biome cannot cover and must
            // come from the pool; needsPooling marks that the previous biome holds more than
            // needed.
            if (currentPopCount > prevPopCount) { maxPoolCount = currentPopCount - prevPopCount; }
            if (currentPopCount < prevPopCount) { needsPooling = true; }

            Fish fish;
            // Moves min(need, previous count) fish. For example, with a need of 5 and 3 previous
            // fish it moves 3 and pops 2, and with 8 previous fish it moves 5 and pools 3.
            for (int i = 0; i < currentPopCount - maxPoolCount; i++)
            {
                // Always takes the head element because the fish is removed from the previous list
                // at the end of each iteration.
                fish = this._biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish[0];
                fish.Population = fishPop.ActiveFish;
                fishPop.ActiveFish.Add(fish);
                this._biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish.Remove(fish);
            }

            // Still need to add more
            for (int i = 0; i < maxPoolCount; i ++)
            {
                // Pool top-up for the uncovered remainder, stopping at the first null.
                fish = this.PopFish(fishPop.FishComponent.Species);
                if (fish == null) { break; }
                fish.Population = fishPop.ActiveFish;
                fishPop.ActiveFish.Add(fish);
            }

            // should pool
            if (needsPooling)
            {
                // Pools the surplus fish still in the previous list. If the new population is
                // already at or above its target, the need is zero or negative, nothing moves, and
                // every previous fish lands here.
                for (int i = 0; i < this._biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish.Count; i ++)
                {
                    this.PoolFish(this._biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish[i]);
                }
            }

            // The previous biome's list for this species always ends up empty, whether its fish
            // were moved or pooled.
            this._biomesSpeciesLookup[this._previousBiome][fishPop.FishComponent.Species].ActiveFish.Clear();
        }

        /// <summary>
        /// This method determines if the current fish biome contains a certain fish species
        /// </summary>
        /// <param name="species"></param>
        /// <returns></returns>
        public bool CheckForRespawn(FishSpecies species)
        {
            // True only when the current biome has a lookup and that lookup lists the species.
            return this._biomesSpeciesLookup.ContainsKey(this._currentBiome) && this._biomesSpeciesLookup[this._currentBiome].ContainsKey(species);
        }
        #endregion

        private void UpdateBiome()
        {
            this._previousBiome = this._currentBiome;
            // Falls back to BEACH when no world instance exists.
            this._currentBiome  = StrandedWorld.Instance? StrandedWorld.Instance.CurrentBiome : Zone.BiomeType.BEACH;
        }

        private void UpdateBiomeSpecies()
        {
            // Determine how many more fish to create
            this._validSpecies = this._actualFish[this._currentBiome].Slinq().Where(fishPop => fishPop.ActiveFish.Count < fishPop.MaxPopulation).ToList();
        }
    }
}
