/*
 * Spawns and steers flocks of FlockChild birds, one per species, inside a bounded area around the
 * controller. Start builds a hidden container, an audio object and Population children for each
 * FlockData from the provider. Once loading ends it polls every second: a flock whose hour window
 * is open may start with its Percentage chance, its birds placed just outside the bounds on the
 * side away from the player. When the window closes the flock migrates back out there and is
 * hidden once a bird reaches that point. Birds report reaching the shared waypoint through
 * SetNewWaypointForSpecies, which picks the next one by a forward-biased random step kept inside
 * the bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Prinelix.Utilities;

namespace Prinelix
{
    public class FlockController : MonoBehaviour
    {
        private LandingSpotController _landingSpotController;

        [SerializeField]
        private Transform _player;

        [SerializeField]
        private LayerMask _avoidanceMask;

        #region Flock Bounds

        /// <summary>
        /// Offset of the bounds centre from the controller's transform; _size.x acts as the
        /// horizontal radius and _size.y as the height span above the centre.
        /// </summary>
        [SerializeField, Header("Flock Bounds")]
        private Vector3 _center;

        [SerializeField]
        private Vector2 _size;

        /// <summary>
        /// Only x is read: the extra distance beyond _size.x at which flocks spawn and to which
        /// they migrate.
        /// </summary>
        [SerializeField]
        private Vector2 _spawnBuffer;

        #endregion


        #region Flocks

        [SerializeField, Header("Flocks")]
        private FlockProvider _flockProvider;
        public FlockAudio _flockAudioPrefab;

        #endregion


        #region Waypoints
        [SerializeField, Header("Waypoints")]
        private float _waypointDistance = 10f;

        [SerializeField, Tooltip("Bias for new waypoint direction between flock's forward direction and random direction."), Range(0.0f, 1.0f)]
        private float _waypointForwardBias = 0.3f;

        [SerializeField, Range(0.0f, 1.0f), Tooltip("Bias for new waypoint height between flock's height and random height.")]
        private float _waypointHeightBias = 0.5f;

        #endregion

        /// <summary>
        /// One entry per species, filled by CreateFlocks; the same FlockData objects are also in
        /// the provider's list.
        /// </summary>
        private Dictionary<FlockSpecies, FlockData> _availableFlocks = new Dictionary<FlockSpecies, FlockData>();

        public Transform Player
        {
            get { return _player; }
        }

        public LayerMask AvoidanceMask
        {
            get { return _avoidanceMask; }
        }

        public IDictionary<FlockSpecies, FlockData> AvailableFlocks
        {
            get { return _availableFlocks; }
        }

        /// <summary>
        /// The position used to generate the flocks.
        /// </summary>
        public Vector3 ControllerPosition
        {
            get { return transform.position + _center; }
        }

        public float MaxLandingSpotDistance
        {
            get { return 30f; }
        }

        #region Monobehaviours

        /// <summary>
        /// Replaced on a biome change, while _availableFlocks keeps the entries built in Start.
        /// </summary>
        private IList<FlockData> _flockData;

        private IEnumerator Start()
        {
            _landingSpotController = Singleton<LandingSpotController>.Instance;

            _flockData = _flockProvider.GetFlocks();

            CreateFlocks();

            if (Singleton<StrandedWorld>.Instance)
            {
                Singleton<StrandedWorld>.Instance.BiomeChanged += StrandedWorld_BiomeChanged;
            }

            // Flocks are built right away, but event polling waits until LevelLoader stops
            // loading.
            while (LevelLoader.IsLoading)
            {
                yield return null;
            }

            // PollFlockEvents runs every second, starting one second from now.
            InvokeRepeating("PollFlockEvents", 1f, 1f);
        }

        private string _previousZoneName;

        private void OnDestroy()
        {
            if (Singleton<StrandedWorld>.Instance)
            {
                Singleton<StrandedWorld>.Instance.BiomeChanged -= StrandedWorld_BiomeChanged;
            }
        }

        /// <summary>
        /// Moves the controller to the new zone's position shifted by 250 on x and z at height 0,
        /// hides every flock, marks the old list inactive and fetches a new one. A repeat event
        /// with the same zone name is ignored.
        /// </summary>
        private void StrandedWorld_BiomeChanged()
        {
            Zone zone = Singleton<StrandedWorld>.Instance.CurrentZone;

            if (zone.name == _previousZoneName) return;

            _previousZoneName = zone.name;

            var pos = zone.transform.position;
            pos.x += 250;
            pos.z += 250;
            pos.y = 0;


            transform.position = pos;

            foreach (var flock in _availableFlocks)
                flock.Value.Container.gameObject.SetActive(false);

            foreach (var flock in _flockData)
            {
                flock.Active = false;
            }

            // StartFlockEvent looks up species from this list in _availableFlocks, so each species
            // needs an entry created in CreateFlocks.
            _flockData = _flockProvider.GetFlocks();
        }


        #endregion

        #region Methods


        /// <summary>
        /// Dictionary.Add throws if two FlockData share a species. Containers start inactive, so
        /// the children stay hidden until StartFlockEvent.
        /// </summary>
        private void CreateFlocks()
        {
            foreach (var flockData in _flockData)
            {
                _availableFlocks.Add(flockData.Species, flockData);

                var container = CreateFlockContainer(flockData);
                var audio = CreateFlockAudio(flockData, container);


                _availableFlocks[flockData.Species].Container = container;
                _availableFlocks[flockData.Species].Audio = audio;

                for (int i = 0; i < flockData.Population; i++)
                {
                    CreateFlockChild(flockData);
                }
            }
        }

        private FlockChild CreateFlockChild(FlockData flockData)
        {
            var child = Instantiate<FlockChild>(flockData.Prefab);
            child.Initialize(this, _landingSpotController);
            // With worldPositionStays false the prefab keeps its local transform under the
            // container.
            child.transform.SetParent(_availableFlocks[flockData.Species].Container.transform, false);

            flockData.Children.Add(child);

            return child;
        }

        private GameObject CreateFlockContainer(FlockData flockData)
        {
            GameObject container = new GameObject(flockData.Species.ToString());
            container.transform.SetParent(transform, false);
            container.SetActive(false);

            return container;
        }

        private FlockAudio CreateFlockAudio(FlockData flockData, GameObject container)
        {
            var audio = Instantiate(_flockAudioPrefab);
            audio.transform.SetParent(container.transform, false);
            audio.AudioSource.clip = flockData.FlockAudioClip;

            return audio;
        }

        private void InitializeFlockChild(FlockChild flockChild, Vector3 startingPosition)
        {
            // Scatters the bird on a sphere of its spread radius around the start, then resets it
            // and draws a local waypoint; SpeciesWaypoint must already hold the flock's target.
            flockChild.transform.position = startingPosition + UnityEngine.Random.onUnitSphere * flockChild.LocalWaypointSpreadRadius;
            flockChild.Reset();
            flockChild.SetLocalWaypoint();
            flockChild.CurrentState = FlockChildState.Flying;
        }

        private void PollFlockEvents()
        {
            foreach (var flock in _flockData)
            {
                // Inactive flocks inside their window roll on each poll with Random.value * 100 <=
                // Percentage, so Percentage 25 gives about a one-in-four chance per second until a
                // roll succeeds. Active flocks outside the window are sent away.
                if (!flock.Active && CheckTime(flock.StartTime, flock.EndTime))
                {
                    if (UnityEngine.Random.value * 100 <= flock.Percentage)
                    {
                        StartFlockEvent(flock);
                    }
                }
                else if (flock.Active && !CheckTime(flock.StartTime, flock.EndTime))
                {
                    StopFlockEvent(flock);
                }
            }
        }

        private void StartFlockEvent(FlockData flockData)
        {
            var species = flockData.Species;
            var startingPosition = GetStartingPosition();

            // A random in-bounds waypoint is set first so that SetNewWaypointForSpecies can step
            // from it in a random direction and pass the result to every child.
            _availableFlocks[species].Waypoint = GetRandomPositionInBounds();
            SetNewWaypointForSpecies(species, UnityEngine.Random.onUnitSphere);

            // Audio starts at the spawn point; SetNewWaypointForSpecies gives it a TargetPosition.
            _availableFlocks[species].Audio.transform.position = startingPosition;
            _availableFlocks[species].Container.SetActive(true);

            foreach (var flockChild in _availableFlocks[species].Children)
            {
                InitializeFlockChild(flockChild, startingPosition);
            }

            flockData.Active = true;
        }

        private void StopFlockEvent(FlockData flockData)
        {
            // The guard keeps repeated polls from restarting a migration that is already under
            // way.
            if (_availableFlocks[flockData.Species].Migrating) return;

            _availableFlocks[flockData.Species].Migrating = true;
            // The exit target is the spawn point beyond the bounds; each child gets it directly
            // and is then told to Migrate.
            _availableFlocks[flockData.Species].Waypoint = GetStartingPosition();

            foreach (var flockChild in _availableFlocks[flockData.Species].Children)
            {
                flockChild.SpeciesWaypoint = _availableFlocks[flockData.Species].Waypoint;
                flockChild.SetLocalWaypoint();
                flockChild.Migrate();
            }
        }

        public void SetNewWaypointForSpecies(FlockSpecies species, Vector3 forward)
        {
            // A child near the shared waypoint calls this. During migration that means the flock
            // reached its exit point, so the event ends and the container is hidden; otherwise
            // every child and the audio get the next waypoint.
            if (_availableFlocks[species].Migrating)
            {
                _availableFlocks[species].Active = false;
                _availableFlocks[species].Migrating = false;
                _availableFlocks[species].Container.SetActive(false);
            }
            else
            {
                var newWaypoint = GetNewWaypoint(_availableFlocks[species].Waypoint, forward);

                foreach (var flockChild in _availableFlocks[species].Children)
                {
                    flockChild.SpeciesWaypoint = newWaypoint;
                }

                _availableFlocks[species].Waypoint = newWaypoint;
                _availableFlocks[species].Audio.TargetPosition = newWaypoint;
            }
        }

        private Vector3 GetNewWaypoint(Vector3 previousWaypoint, Vector3 forward)
        {
            // Lerp blends the given forward with a random unit direction by _waypointForwardBias:
            // forward (1,0,0), random (0,0,1), bias 0.3 and distance 10 give a step of (7,0,3).
            var relative = Vector3.Lerp(forward, UnityEngine.Random.onUnitSphere, _waypointForwardBias) * _waypointDistance;

            // If the step would leave the horizontal radius _size.x, its x and z are reversed so
            // it heads back inward; y is kept.
            if (ControllerPosition.DistanceOnAxis(previousWaypoint + relative, Vector3Tools.xz) > _size.x)
            {
                relative.x *= -1;
                relative.z *= -1;
            }

            var waypoint = previousWaypoint + relative;

            // Height moves only part of the way: with bias 0.5, a step of +4 in y raises the
            // waypoint by 2, which is then clamped between the bounds' base and base + _size.y.
            waypoint.y = Mathf.Lerp(previousWaypoint.y, waypoint.y, _waypointHeightBias);
            waypoint.y = Mathf.Clamp(waypoint.y, ControllerPosition.y, ControllerPosition.y + _size.y);

            return waypoint;
        }

        private Vector3 GetStartingPosition()
        {
            // The direction runs from the player to the bounds centre on the ground plane, so
            // flocks appear on the far side; _size.x 50 and _spawnBuffer.x 10 put them 60 units
            // past the centre. If the player stands at the centre's x and z, Normalize yields zero
            // and the result is the centre itself.
            var dir = ControllerPosition - _player.position;
            dir.y = 0;
            dir.Normalize();

            var pos = ControllerPosition + dir * (_size.x + _spawnBuffer.x);

            return pos;
        }

        /// <summary>
        /// Called by a dying child. The child is swapped for a new instance that starts at the
        /// spawn point and joins the current waypoint, so the population stays the same; unknown
        /// species are ignored.
        /// </summary>
        public void RemoveChildFromFlock(FlockChild child)
        {
            var species = child.Species;

            if (!_availableFlocks.ContainsKey(species)) return;

            _availableFlocks[species].Children.Remove(child);
            var newChild = CreateFlockChild(_availableFlocks[species]);

            var startingPosition = GetStartingPosition();

            newChild.SpeciesWaypoint = _availableFlocks[species].Waypoint;

            InitializeFlockChild(newChild, startingPosition);
        }

        private Vector3 GetRandomPositionInBounds()
        {
            // insideUnitSphere scaled by _size.x keeps x and z within the horizontal radius, and y
            // is then re-rolled over the height span.
            var pos = ControllerPosition + UnityEngine.Random.insideUnitSphere * _size.x;
            pos.y = ControllerPosition.y + UnityEngine.Random.Range(0f, _size.y);

            return pos;
        }

        private Vector3 GetRandomPositionOnBounds()
        {
            // Same as GetRandomPositionInBounds, but on the sphere's surface.
            var pos = ControllerPosition + UnityEngine.Random.onUnitSphere * _size.x;
            pos.y = ControllerPosition.y + UnityEngine.Random.Range(0f, _size.y);

            return pos;
        }

        private bool CheckTime(float startTime, float endTime)
        {
            // FlockData hours from 0 to 24 are compared with the time of day from GameTime.Now.
            return IsTimeBetween(GameTime.Now.TimeOfDay, TimeSpan.FromHours(startTime), TimeSpan.FromHours(endTime));
        }

        private bool IsTimeBetween(TimeSpan time, TimeSpan startTime, TimeSpan endTime)
        {
            // Equal start and end mean all day. An end before the start wraps past midnight: start
            // 22 and end 4 accept 23:00 and 03:00 but not 12:00.
            if (endTime == startTime)
            {
                return true;
            }
            else if (endTime < startTime)
            {
                return time <= endTime || time >= startTime;
            }
            else
            {
                return time >= startTime && time <= endTime;
            }
        }

        #endregion
    }

    /// <summary>
    /// Axis masks for DistanceOnAxis; components set to 0 are ignored.
    /// </summary>
    public static class Vector3Tools
    {
        public static Vector3 xy { get { return new Vector3(1, 1, 0); } }
        public static Vector3 xz { get { return new Vector3(1, 0, 1); } }
        public static Vector3 yz { get { return new Vector3(0, 1, 1); } }

        /// <summary>
        /// With a (0,5,0), b (3,9,4) and mask xz, the difference (-3,-4,-4) becomes (-3,0,-4), of
        /// length 5.
        /// </summary>
        public static float DistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis)
        {
            var t = a - b;
            t.x *= axis.x;
            t.y *= axis.y;
            t.z *= axis.z;

            return t.magnitude;
        }

        /// <summary>
        /// Same as DistanceOnAxis without the square root, for comparisons.
        /// </summary>
        public static float SqrDistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis)
        {
            Vector3 t = a - b;
            t.x *= axis.x;
            t.y *= axis.y;
            t.z *= axis.z;

            return t.sqrMagnitude;
        }
    }

    /// <summary>
    /// Inspector settings for one species plus the runtime state that FlockController writes.
    /// </summary>
    [Serializable]
    public class FlockData
    {
        [SerializeField, InspectorHeader("Species")]
        private FlockSpecies _species;

        [SerializeField]
        private FlockChild _prefab;

        [SerializeField, InspectorMargin(6)]
        private int _population;

        /// <summary>
        /// Percent chance rolled on each poll while the flock is inactive inside its window.
        /// </summary>
        [SerializeField, Range(0f, 100f), InspectorRange(0f, 100f)]
        private int _percentage;

        /// <summary>
        /// Hours of the day; an end before the start spans midnight, and equal values mean always.
        /// </summary>
        [SerializeField, Range(0f, 24f), InspectorRange(0f, 24f)]
        private float _startTime;

        [SerializeField, Range(0f, 24f), InspectorRange(0f, 24f)]
        private float _endTime;

        [SerializeField]
        private AudioClip _flockAudioClip;

        /// <summary>
        /// Live birds; FlockController removes dead ones and adds their replacements.
        /// </summary>
        private List<FlockChild> _children = new List<FlockChild>();
        private bool _active;

        public FlockSpecies Species
        {
            get { return _species; }
        }

        public FlockChild Prefab
        {
            get { return _prefab; }
        }

        public int Population
        {
            get { return _population; }
        }

        public int Percentage
        {
            get { return _percentage; }
        }

        public float StartTime
        {
            get { return _startTime; }
        }

        public float EndTime
        {
            get { return _endTime; }
        }

        public AudioClip FlockAudioClip
        {
            get { return _flockAudioClip; }
        }

        /// <summary>
        /// Set when an event starts; cleared by a biome change or when a migration completes.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// True from StopFlockEvent until a bird reaches the exit waypoint.
        /// </summary>
        [HideInInspector]
        public bool Migrating
        {
            get;
            set;
        }

        public IList<FlockChild> Children
        {
            get { return _children; }
        }

        [HideInInspector]
        public Vector3 Waypoint { get; set; }
        [HideInInspector]
        public FlockAudio Audio { get; set; }
        [HideInInspector]
        public GameObject Container { get; set; }
    }
}
