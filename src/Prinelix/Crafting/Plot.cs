/*
 * Runs a farming plot that grows one crop of several plants and kills it after 48 game hours
 * without water. Plant or Load builds the plants through the FarmingManager, which acts as both
 * plant factory and data provider. CreateCrop then starts two repeating polls: one advances each
 * plant's growth, the other checks how long ago the crop was watered and updates a five-step water
 * gauge. Weather events from the storm singleton set a rain flag, and each water poll treats rain
 * as a fresh watering. Save and Load round-trip the crop type, the planting and watering times,
 * and each plant's own data.
 */
using Prinelix.Utilities;
using FullInspector;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    [RequireComponent(typeof(Farming_PLOT))]
    public class Plot : BaseBehavior
    {
        /// <summary>
        /// Raised with the plant type's name once a crop has been created, including when a saved
        /// crop is rebuilt by Load.
        /// </summary>
        public delegate void PlantedEventHandler(string name);
        public event PlantedEventHandler Planted;

        /// <summary>
        /// Game hours without water before the crop dies. Divided by 5, it also sets the size of
        /// one water-gauge step, 9.6 hours.
        /// </summary>
        private const float HOURS_TO_DIE = 48;

        /// <summary>
        /// Indexed by plant count minus one: entry k holds the spots used when a crop has k+1
        /// plants.
        /// </summary>
        [SerializeField]
        private PlantPosition[] _plantPositions;
        /// <summary>
        /// When set, every spot is snapped down onto the terrain in Place and Load.
        /// </summary>
        [SerializeField]
        private bool _repositionPlantPositions;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private WaterUI _waterUI;
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Farming_PLOT _owner;

        private List<Plant> _plants = new List<Plant>();
        private IPlantFactory _plantFactory;
        private IPlantDataProvider _plantDataProvider;
        private PlantType _plantType;
        private DateTime _startedTime;
        private DateTime _lastTimeWatered;
        /// <summary>
        /// True from the end of CreateCrop until ClearCrop or KillCrop. Plant and WaterCrop do
        /// nothing while it has the wrong value.
        /// </summary>
        private bool _growing;
        /// <summary>
        /// Set only by weather with humidity of about 100 and cleared when any weather stops;
        /// PollWater reads it.
        /// </summary>
        private bool _isRaining;

        /// <summary>
        /// Copies the event to a local so the null check and the call see the same delegate.
        /// </summary>
        protected virtual void OnPlanted(string name)
        {
            PlantedEventHandler handler = Planted;
            if (handler != null)
            {
                handler(name);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // One FarmingManager fills both roles. If none is in the scene, both stay null and
            // creating or destroying plants will throw.
            FarmingManager manager = FindObjectOfType<FarmingManager>();
            _plantFactory = manager;
            _plantDataProvider = manager;
        }

        private void Start()
        {
            if (Singleton<AtmosphereStorm>.Instance)
            {
                Singleton<AtmosphereStorm>.Instance.WeatherStarted += AtmosphereStorm_WeatherStarted;
                Singleton<AtmosphereStorm>.Instance.WeatherStopped += AtmosphereStorm_WeatherStopped;

                // If weather is already running when the plot starts, treat it as just started so
                // the rain flag matches the current state.
                if (Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent)
                {
                    this.AtmosphereStorm_WeatherStarted(Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent);
                }
            }
        }

        private void OnDestroy()
        {
            this.Planted = null;

            if (Singleton<AtmosphereStorm>.Instance)
            {
                Singleton<AtmosphereStorm>.Instance.WeatherStarted -= AtmosphereStorm_WeatherStarted;
                Singleton<AtmosphereStorm>.Instance.WeatherStopped -= AtmosphereStorm_WeatherStopped;
            }
        }

        private void AtmosphereStorm_WeatherStarted(WeatherEvent weather)
        {
            // Only full humidity counts as rain; other weather leaves the flag as it is.
            if (Mathf.Approximately(weather.Humidity, 100))
            {
                _isRaining = true;
            }
        }

        private void AtmosphereStorm_WeatherStopped()
        {
            _isRaining = false;
        }

        public void Place()
        {
            RepositionPlantPositions();
        }

        /// <summary>
        /// Returns false while a crop is growing. A killed crop has _growing false, so it can be
        /// replanted, which replaces its dead plants.
        /// </summary>
        public bool Plant(Plantable plantable)
        {
            if (_growing)
            {
                return false;
            }

            InitializeCrop();
            CreateCrop(plantable.PlantType);
            return true;
        }

        /// <summary>
        /// Starts the watering clock at planting time, so a new crop begins with a full gauge.
        /// </summary>
        private void InitializeCrop()
        {
            _growing = false;
            _startedTime = GameTime.Now;
            _lastTimeWatered = _startedTime;
        }

        /// <summary>
        /// Destroys any existing plants, then creates plantData.Quantity new ones under the plot's
        /// owner. For example, a quantity of 3 uses _plantPositions[2].Positions[0] to [2]. It does
        /// not touch the stored times, so Load can keep the saved ones.
        /// </summary>
        private void CreateCrop(PlantType plantType)
        {
            _plantType = plantType;
            PlantData plantData = _plantDataProvider.RetrieveDataFor(_plantType);
            for (int i = 0; i < _plants.Count; ++i)
            {
                _plants[i].Clear();
                _plantFactory.DestroyPlant(_plants[i]);
            }
            _plants.Clear();

            for (int i = 0; i < plantData.Quantity; ++i)
            {
                Plant plant = _plantFactory.CreatePlant(_plantType);
                plant.transform.parent = _owner.gameObject.transform;
                plant.transform.position = _plantPositions[plantData.Quantity - 1].Positions[i].position;
                _plants.Add(plant);
            }

            // The gauge starts full at 5. The water poll runs at once with zero delay and corrects
            // it from _lastTimeWatered.
            _waterUI.Show();
            _waterUI.Initialize(5);
            _waterUI.Refresh(5);
            // Both polls repeat every 15 game minutes and are stopped by name in ClearCrop and
            // KillCrop.
            InvokeRepeating("PollGrowth", 0, GameTime.OneGameMinute * 15);
            InvokeRepeating("PollWater", 0, GameTime.OneGameMinute * 15);
            OnPlanted(_plantType.ToString());
            // Set last, after the plants exist and the polls have started.
            _growing = true;
        }

        /// <summary>
        /// Returns false when there are no plants. Otherwise it stops the polls, destroys the
        /// plants and resets the type to NONE, so Save will write only the type.
        /// </summary>
        public bool ClearCrop()
        {
            if (_plants.Count == 0)
            {
                return false;
            }

            CancelInvoke("PollWater");
            CancelInvoke("PollGrowth");

            for (int i = 0; i < _plants.Count; ++i)
            {
                _plants[i].Clear();
                _plantFactory.DestroyPlant(_plants[i]);
            }

            _plants.Clear();
            _plantType = PlantType.NONE;
            _growing = false;
            _waterUI.Hide();

            return true;
        }

        /// <summary>
        /// Unlike ClearCrop, this keeps the plants, now dead, and keeps the plant type. The polls
        /// stop, and only ClearCrop or a new Plant removes the dead plants.
        /// </summary>
        private void KillCrop()
        {
            CancelInvoke("PollWater");
            CancelInvoke("PollGrowth");

            for (int i = 0; i < _plants.Count; ++i)
            {
                _plants[i].Kill();
            }
            _waterUI.Refresh(0);
            _growing = false;
        }

        /// <summary>
        /// Fresh water resets the clock to now. Salty water instead moves the last watering 9.6
        /// hours further back, which drains one gauge step. Returns false when nothing is growing.
        /// </summary>
        public bool WaterCrop(bool salty)
        {
            if (_growing)
            {
                _lastTimeWatered = salty ? _lastTimeWatered.RemoveHours(HOURS_TO_DIE / 5) : GameTime.Now;
                RefreshUI();

                return true;
            }

            return false;
        }

        private void PollGrowth()
        {
            // Polling is skipped while a level is loading.
            if (LevelLoader.IsLoading) return;

            for (int i = 0; i < _plants.Count; ++i)
            {
                _plants[i].Poll();
            }
        }

        private void PollWater()
        {
            if (LevelLoader.IsLoading) return;

            // Rain counts as a watering on every poll while it lasts.
            if (_isRaining)
            {
                _lastTimeWatered = GameTime.Now;
            }

            float hoursSinceLastWater = GameTime.GetHoursSince(_lastTimeWatered);

            // For example, a crop last watered 48 or more game hours ago dies on this poll. The
            // refresh below then also shows an empty gauge.
            if (hoursSinceLastWater >= HOURS_TO_DIE)
            {
                KillCrop();
            }

            RefreshUI();
        }

        private void RefreshUI(bool reset = false)
        {
            // Converts the time since watering into gauge steps left out of 5. For example, 12
            // hours gives 12/48*5 = 1.25, which rounds to 1, leaving 4. The clamp keeps the result
            // between 0 and 5.
            int toValue = 5 - Mathf.Clamp(Mathf.RoundToInt(GameTime.GetHoursSince(_lastTimeWatered) / HOURS_TO_DIE * 5), 0, 5);

            _waterUI.Refresh(toValue);
        }

        /// <summary>
        /// Casts a ray down from 5 units above each spot against the terrain layer only, and moves
        /// the spot to the hit height.
        /// </summary>
        private void RepositionPlantPositions()
        {
            if (!_repositionPlantPositions) return;

            for (int i = 0; i < _plantPositions.Length; ++i)
            {
                for (int j = 0; j < _plantPositions[i].Positions.Length; ++j)
                {
                    Vector3 position = _plantPositions[i].Positions[j].position;
                    RaycastHit hit;
                    Physics.Raycast(position + Vector3.up * 5, Vector3.down, out hit, Mathf.Infinity, 1 << Layers.TERRAIN);
                    position.y = hit.point.y;
                    _plantPositions[i].Positions[j].position = position;
                }
            }
        }

        /// <summary>
        /// PlantType is always written. The times and plants are written only when a crop is
        /// present. Each plant is stored under a key "[i]Plant" by list index; if saving one plant
        /// throws, the error is logged and the others are still saved.
        /// </summary>
        public Serialization.Json.JObject Save()
        {
            Serialization.Json.JObject data = new Serialization.Json.JObject();

            data.AddField("PlantType", Serialization.Json.JSerializer.Serialize(_plantType));

            if (_plantType == PlantType.NONE)
            {
                return data;
            }

            data.AddField("StartedTime", Serialization.Json.JSerializer.Serialize(_startedTime));
            data.AddField("LastTimeWatered", Serialization.Json.JSerializer.Serialize(_lastTimeWatered));

            Serialization.Json.JObject plants = new Serialization.Json.JObject();
            for (int i = 0; i < _plants.Count; ++i)
			{
                try
                {
                    Serialization.Json.JObject plantData = _plants[i].Save();
                    plants.AddField($"[{i}]Plant", plantData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Plot::Save:: Error saving a plant [" + _plants[i].name + "]\n" + e);
                }
            }

            data.AddField("Plants", plants);

            return data;
        }

        public void Load(Serialization.Json.JObject data)
        {
            // Runs before CreateCrop because CreateCrop places plants at these spots.
            RepositionPlantPositions();
            _plantType = Serialization.Json.JSerializer.Deserialize<PlantType>(data.GetField("PlantType"));

            if (_plantType == PlantType.NONE) return;

            _startedTime = Serialization.Json.JSerializer.Deserialize<System.DateTime>(data.GetField("StartedTime"));
            _lastTimeWatered = Serialization.Json.JSerializer.Deserialize<System.DateTime>(data.GetField("LastTimeWatered"));

            // Rebuilds the plants fresh, then fills each from the entry that has the same index.
            // An entry that is missing or fails to load is logged and that plant keeps its new
            // state.
            CreateCrop(_plantType);

            Serialization.Json.JObject plants = data.GetField("Plants");

            for (int i = 0; i < _plants.Count; ++i)
            {
                try
                {
                    Serialization.Json.JObject plantData = plants.GetField($"[{i}]Plant");
                    _plants[i].Load(plantData);
                }
                catch (Exception e)
                {
                    Debug.LogError("Plot::Load:: Error loading a plant [" + _plants[i].name + "]\n" + e);
                }
            }

            // When the storm's rain value is higher than the current zone's, the crop counts as
            // watered now.
            int difAmount = Singleton<AtmosphereStorm>.Instance.Rain - Singleton<StrandedWorld>.Instance.CurrentZone.Rain;

            if (difAmount > 0)
            {
                WaterCrop(false);
            }
        }
    }
}
