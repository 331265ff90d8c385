/*
 * Builds a 5 by 5 grid of terrain zones and streams their contents in and out around the player. A
 * new game (Start) or a save load (LoadAsync_Sequence) first copies heightmaps and metadata from
 * World.MapList into Zones, then fills a per-zone JSON lookup from the save file or from fresh map
 * data, then prepares every zone and the one nearest the player. PollZones, repeated every 0.3
 * seconds, tracks the zone under the player, loads or generates it once the player is well inside,
 * and serializes and unloads zones the player has left. LoadWorld must run before LoadObjects,
 * because both walk the same x-major grid order that maps cells to Zones indices.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.Utilities;
using Ceto;
using MovementEffects;
using Smooth.Delegates;
using Smooth.Slinq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A level/world singleton with much more than just a world generator.
/// </summary>
public class StrandedWorld : Singleton<StrandedWorld>, IDynamicParentProvider, IZoneDataProvider, IAsyncLoadable, ISaveable
{
    #region Constants

    /// <summary>
    /// Loading needs the player within 249 units of a zone centre on both axes, just inside its 250
    /// half-size. Unloading waits until the player is more than 280 away, 30 units past the border,
    /// so a player standing on an edge does not make a zone load and unload in turn.
    /// </summary>
    public const float ZONE_LOAD_DISTANCE = 249f;
    public const float ZONE_UNLOAD_DISTANCE = 280f;
    public const float ZONE_SIZE = 500f;
    public const float HALF_ZONE_SIZE = 250;
    /// <summary>
    /// This is HALF_ZONE_SIZE squared: 250 * 250 = 62500.
    /// </summary>
    public const float SQR_HALF_ZONE_SIZE = 62500f;
    public const int ZONE_HEIGHTMAP_SIZE = 513;
    public const int ZONE_HEIGHTMAP_HEIGHT = 150;
    public const int ZONE_STITCH_AMOUNT = 80;
    /// <summary>
    /// Set by SetWorldSeed and added into every seed from GenerateLocalSeed, so one value
    /// reproduces all position-based randomness.
    /// </summary>
    public static int WORLD_SEED;
    public const int TERRAIN_Y_POSITION = -100;
    public const int TERRAIN_RESOLUTION = 15;
    public const int TERRAIN_DETAIL_DISTANCE = 45;
    /// <summary>
    /// Zones per side of the grid, so LoadWorld and LoadObjects touch 25 zones and Zones needs at
    /// least 25 entries.
    /// </summary>
    public const int WORLD_ZONES = 5;

    #endregion

    #region Private Variables

    [SerializeField]
    private bool debug;
    private Transform _playerTransform;

    public Transform SaveDynamicContainer;
    /// <summary>
    /// Filled in x-major order, so the zone for grid cell (x, y) is at index x * 5 + y.
    /// </summary>
    public Zone[] Zones;
    public List<ZoneObjects> proceduralObjects;

    /// <summary>
    /// One shared box that SaveZone moves to each zone centre before testing which objects fall
    /// inside.
    /// </summary>
    private Bounds _tileBounds;
    private bool OVERIDE_SAVE = false;
    private ZoneLoader _zoneLoader;

    private Zone _currentZone;

    public bool generateObjects = true;
    private bool _loaded;
    private Zone.BiomeType _currentBiome = Zone.BiomeType.ISLAND;
    /// <summary>
    /// Keyed by the zone GameObject name, not the zone Id. Each value holds Name, Id, Version and
    /// sometimes Objects; SaveZone replaces entries and Save writes them all out.
    /// </summary>
    private Dictionary<string, JObject> _zoneSavedObjectsLookup = new Dictionary<string, JObject>();

    private Vector3 _playerPosition;

    #endregion

    #region Properties

    // Anything summoned after entering a zone should be parented to the zone's dynamic container while the player is still in the zone
    public Transform GetParent()
    {
        // Outside these two states callers get null and so receive no parent.
        if (Game.State == GameState.IN_GAME_STATE_WAITING || Game.State == GameState.IN_GAME_STATE_PLAYING)
        {
            return SaveDynamicContainer;
        }

        return null;
    }

    public JObject GetZoneData(Zone zone)
    {
        JObject value = null;
        // TryGetValue leaves value null when the zone has no entry, so callers must handle null.
        _zoneSavedObjectsLookup.TryGetValue(zone.gameObject.name, out value);
        return value;
    }

    public Zone CurrentZone { get { return _currentZone; } }
    public Zone.BiomeType CurrentBiome { get { return _currentBiome; } }

    #endregion

    #region Events

    public event EmptyEventHandler WorldGenerated;
    protected void OnWorldGenerated()
    {
        // The null check avoids invoking an event nobody subscribed to; OnDestroy clears all three
        // so subscribers are not kept past this object.
        if (WorldGenerated != null)
            WorldGenerated();
    }

    public event EmptyEventHandler BiomeChanged;
    protected void OnBiomeChanged()
    {
        if (BiomeChanged != null)
            BiomeChanged();
    }

    public event ZoneEventHandler ZoneChanged;
    protected void OnZoneChanged(Zone zone)
    {
        if (ZoneChanged != null)
            ZoneChanged(zone);
    }

    #endregion

    #region Unity Callbacks

    private void Awake()
    {
        // FindGameObjectWithTag returns null when no object is tagged Player, so a scene without
        // one fails here with a NullReferenceException.
        _playerTransform = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        _zoneLoader = new ZoneLoader();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // The box is 500 wide and deep but 250 tall; centred at y 0 it spans -125 to 125
        // vertically.
        _tileBounds = new Bounds(Vector3.zero, new Vector3(ZONE_SIZE, HALF_ZONE_SIZE, ZONE_SIZE));

        // NOTE(DGT): Nothing should start unless world generation has finished
        while (LevelLoader.IsLoading) { yield return null; }

        // LoadAsync_Sequence sets _loaded once it has built the world from a save, so this path is
        // skipped and the world is not built twice.
        if (!_loaded)
        {
            Debug.Log("StrandedWorld:: Creating a new world.");

            // Order matters: LoadWorld fills zone data and heightmaps, LoadObjects needs
            // World.MapList, and InitializeZones needs the terrains set up. The starting zone's
            // objects are not loaded here; the first PollZones call finds the player inside it
            // with Loaded false and generates it, as long as the player is within
            // ZONE_LOAD_DISTANCE of its centre.
            LoadWorld();
            LoadObjects();
            InitializeZones();
            Zone zone = FindClosestZone(Vector3.zero);
            InitializeStartingZone(zone);

            // The first poll runs at once; the save-load path waits 0.3 seconds instead.
            InvokeRepeating("PollZones", 0.0f, 0.3f);

            OnWorldGenerated();
            OnBiomeChanged();
            OnZoneChanged(zone);
        }
    }

    void OnDestroy()
    {
        WorldGenerated = null;
        BiomeChanged = null;
        ZoneChanged = null;
    }

    #endregion

    #region Zone Management

    private void InitializeZones()
    {
        for (int i = 0; i < Zones.Length; ++i)
        {
            Zone zone = Zones[i];
            zone.Terrain.gameObject.SetActive(true);
            // Every zone starts with coarse terrain (pixel error 75); the zone the player is in
            // later drops to 15, which draws the terrain more accurately.
            zone.Terrain.heightmapPixelError = 75.0f;
            zone.Terrain.basemapDistance = 180.0f;
            zone.Initialize();
        }
    }

    private void InitializeStartingZone(Zone zone)
    {
        // Only null when Zones is empty, since FindClosestZone returns the first zone otherwise.
        if (zone)
        {
            zone.Terrain.heightmapPixelError = 15f;
            _currentZone = zone;
            _currentBiome = zone.Biome;

            if (zone.WaveOverlay)
            {
                zone.WaveOverlay.enabled = true;
            }
        }
        else
        {
            Debug.LogError("StrandedWorld::InitializeStartingZone:: Zone was null.");
        }
    }

    #endregion

    #region World Generation

    private void LoadWorld()
    {
        // On failure this only logs, so the zones keep whatever terrain and names they already
        // had.
        LoadingResult result = World.LoadWorld();

        if(result.Succeeded)
        {
            int mapIndex = 0;
            int zoneIndex = 0;

            // x outer, y inner: zoneIndex equals x * 5 + y, the same order LoadObjects uses to
            // pair save entries with zones.
            for (int x = 0; x < WORLD_ZONES; ++x)
            {
                for(int y = 0; y < WORLD_ZONES; ++y)
                {
                    Zone zone = Zones[zoneIndex];
                    Map map = World.MapList[x, y];
                    zone.SetupZone();

                    // Set the zone fields.
                    zone.ZoneName = map.EditorData.Name;
                    zone.Id = map.EditorData.Id;
                    zone.Version = map.EditorData.VersionNumber;
                    zone.Biome = map.EditorData.Biome;

                    GameObject zoneGameObject = new GameObject(zone.ZoneName);

                    // Prefixing the zone name keeps the 25 save containers apart by name in the
                    // hierarchy.
                    zone.SaveContainer.name = string.Format("{0}_{1}", zone.ZoneName, zone.SaveContainer.name);
                    zoneGameObject.transform.parent = zone.gameObject.transform;
                    zoneGameObject.transform.position = zone.WorldPosition;
                    
                    zone.SaveContainer.transform.parent = zoneGameObject.transform;
                    zone.SaveContainer.transform.position = zone.WorldPosition;

                    zone.TerrainData.SetHeights(0, 0, map.HeightmapData);

                    Texture2D heightTexture = WorldTools.CreateHeightMapTexture(zone.TerrainData);
                    Texture2D shoreTexture = WorldTools.CreateShoreMaskTexture(zone.TerrainData);

                    // Only island biomes get a wave overlay; other zones keep WaveOverlay null,
                    // which is why later code checks it before enabling it.
                    if(zone.Biome == Zone.BiomeType.ISLAND ||
                       zone.Biome == Zone.BiomeType.ISLAND_SMALL ||
                        zone.Biome == Zone.BiomeType.ISLAND_ROCK)
                    {
                        zone.WaveOverlay = AddWaveOverlay(zoneGameObject, heightTexture, shoreTexture);
                    }

                    ++zoneIndex;
                    ++mapIndex;
                }
            }
        }
        else
        {
            Debug.LogError("StrandedWorld:: Error loading world: " + result.Message);
        }
    }

    private void LoadObjects()
    {
        _zoneSavedObjectsLookup.Clear();

        // In any other game state the lookup stays empty, and LoadZone's dictionary indexer would
        // then throw KeyNotFoundException.
        if (Game.State == GameState.IN_GAME_STATE_PLAYING)
        {
            JObject saveFile = SaveManager.LoadSaveFile();
            if (saveFile != null && !saveFile.IsNull())
            {
                JObject worldJObject = saveFile.GetField(typeof(StrandedWorld).Name);
                if (worldJObject != null && !worldJObject.IsNull())
                {
                    JObject zonesJObject = worldJObject.GetField("Zones");
                    // Children is read by position, so the saved list must hold at least 25 zone
                    // entries in the same x-major order that Save wrote.
                    if (zonesJObject.Children != null)
                    {
                        int zoneIndex = 0;

                        for (int x = 0; x < WORLD_ZONES; ++x)
                        {
                            for (int y = 0; y < WORLD_ZONES; ++y)
                            {
                                JObject zoneObject = zonesJObject.Children[zoneIndex];
                                string zoneIdJObject = zoneObject.GetField("Id").GetValue<string>();
                                // Version is written as a float but read back here as an int.
                                int zoneVersionJObject = zoneObject.GetField("Version").GetValue<int>();

                                Map map = World.MapList[x, y];
                                // A saved zone whose map Id or version has changed is thrown away
                                // and rebuilt from the map. For example, saved version 3 against
                                // map version 4 drops the player's saved objects for that zone and
                                // uses map.ObjectData instead.
                                if (map.EditorData.Id != zoneIdJObject || map.EditorData.VersionNumber != zoneVersionJObject) // Generate updated zone instead.
                                {
                                    JObject newZoneObject = new JObject();
                                    newZoneObject.AddField("Name", map.EditorData.Name);
                                    newZoneObject.AddField("Id", map.EditorData.Id);
                                    newZoneObject.AddField("Version", (float)map.EditorData.VersionNumber);

                                    // Procedural cells have Ids like INTERNAL_PROCEDURAL_2_3 and
                                    // get no Objects field, so LoadZone finds Objects missing and
                                    // generates them with ZoneLoader.GenerateZone.
                                    if (map.EditorData.Id != string.Format("{0}_{1}_{2}", "INTERNAL_PROCEDURAL", x, y))
                                    {
                                        newZoneObject.AddField("Objects", map.ObjectData);
                                    }

                                    zoneObject = newZoneObject;
                                }

                                Zone zone = Zones[zoneIndex];
                                JObject objects = zoneObject.GetField("Objects");
                                if (objects != null && !objects.IsNull())
                                { 
                                    zone.HasSaved = true;
                                }

                                // Add throws on a duplicate key, so zone GameObject names must be
                                // unique; the Clear at the top allows this method to run more than
                                // once.
                                _zoneSavedObjectsLookup.Add(zone.gameObject.name, zoneObject);

                                ++zoneIndex;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("StrandedWorld::LoadLevel:: No zones were saved.");
                    }
                }
            }
        }
        else if(Game.State == GameState.IN_GAME_STATE_WAITING)
        {
            int zoneIndex = 0;

            for (int x = 0; x < WORLD_ZONES; ++x)
            {
                for (int y = 0; y < WORLD_ZONES; ++y)
                {
                    Map map = World.MapList[x, y];

                    JObject newZoneJObject = new JObject();
                    newZoneJObject.AddField("Name", map.EditorData.Name);
                    newZoneJObject.AddField("Id", map.EditorData.Id);
                    newZoneJObject.AddField("Version", (float)map.EditorData.VersionNumber);

                    if (map.EditorData.Id != string.Format("{0}_{1}_{2}", "INTERNAL_PROCEDURAL", x, y))
                    {
                        newZoneJObject.AddField("Objects", map.ObjectData);
                    }

                    Zone zone = Zones[zoneIndex];
                    _zoneSavedObjectsLookup.Add(zone.gameObject.name, newZoneJObject);

                    ++zoneIndex;
                }
            }
        }
    }

    private void PollZones()
    {
        // Streaming pauses while a level load is in progress.
        if (LevelLoader.IsLoading) return;

        for (int i = 0; i < Zones.Length; ++i)
        {
            var zone = Zones[i];
            // Strict comparisons: a player exactly on a border belongs to no zone during that
            // poll.
            if (_playerTransform.position.x > zone.WorldPosition.x - (HALF_ZONE_SIZE) &&
               _playerTransform.position.x < zone.WorldPosition.x + (HALF_ZONE_SIZE) &&
               _playerTransform.position.z > zone.WorldPosition.z - (HALF_ZONE_SIZE) &&
               _playerTransform.position.z < zone.WorldPosition.z + (HALF_ZONE_SIZE))
            {
                // These events fire on every poll while the player is inside a zone, not only when
                // the zone changes.
                OnBiomeChanged();
                _currentBiome = zone.Biome;
                _currentZone = zone;
                OnZoneChanged(zone);

                // The load box (249) sits inside the zone box (250), so only the zone under the
                // player is ever loaded; neighbours load only once entered.
                if (!zone.Loaded &&
                    (_playerTransform.position.x > zone.WorldPosition.x - (ZONE_LOAD_DISTANCE) &&
                    _playerTransform.position.x < zone.WorldPosition.x + (ZONE_LOAD_DISTANCE) &&
                    _playerTransform.position.z > zone.WorldPosition.z - (ZONE_LOAD_DISTANCE) &&
                    _playerTransform.position.z < zone.WorldPosition.z + (ZONE_LOAD_DISTANCE)))
                {
                    GenerateZone(zone, i);
                    // Returning after a single load or unload limits each 0.3 second tick to one
                    // zone change.
                    return;
                }
            }

            // Example: zone centre x = 500 and player x = 200 gives 500 - 280 = 220, and 200 <
            // 220, so the zone is saved and unloaded.
            if (zone.Loaded &&
                (_playerTransform.position.x < zone.WorldPosition.x - (ZONE_UNLOAD_DISTANCE) ||
                _playerTransform.position.x > zone.WorldPosition.x + (ZONE_UNLOAD_DISTANCE) ||
                _playerTransform.position.z < zone.WorldPosition.z - (ZONE_UNLOAD_DISTANCE) ||
                _playerTransform.position.z > zone.WorldPosition.z + (ZONE_UNLOAD_DISTANCE)))
            {
                UnGenerateZone(zone);
                return;
            }
        }
    }

    private void GenerateZone(Zone zone, int index)
    {
        // The zone's array index is passed on as the seed for procedural generation in LoadZone.
        LoadZone(zone, index);
        zone.Terrain.heightmapPixelError = 15f;

        if (zone.WaveOverlay)
        {
            zone.WaveOverlay.enabled = true;
        }

        zone.Loaded = true;
    }

    private void UnGenerateZone(Zone zone)
    {
        // SaveZone is called with destroy true, so the zone's objects are serialized and then
        // passed to BravaNia.Destroy before the zone is marked unloaded.
        SaveZone(zone);
        zone.Terrain.heightmapPixelError = 75f;

        if (zone.WaveOverlay)
        {
            zone.WaveOverlay.enabled = false;
        }
        
        zone.Exit();
        zone.HasSaved = true;
        zone.Loaded = false;
    }

    private void SaveZone(Zone zone, bool destroy = true)
    {
        // Make the Y position zero to avoid wholely unnecessary messing around with the vertical position.
        var fixedPos = zone.WorldPosition;
        // With y at zero the box covers -125 to 125 vertically, whatever the zone's stored height.
        fixedPos.y = 0.0f;
        _tileBounds.center = fixedPos;

        float temp = Time.timeScale;
        float tempFixed = Time.fixedDeltaTime;

        // Game time is frozen while objects are serialized and restored at the end of this method.
        Time.fixedDeltaTime = 0f;
        Time.timeScale = 0f;

        // Start creating our json serialized data.
        JObject town = new JObject();

        int index = 0;
        JObject zoneObjects = new JObject();
        // First pass: objects in this zone's container that lie inside the box are saved. Those
        // that lie outside are moved to SaveDynamicContainer, so the zone that does contain them
        // can pick them up later.
        zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>(true).Slinq().ForEach(sp =>
        {
            if (_tileBounds.Contains(sp.transform.position))
            {
                ParentObjectToTransform(sp, zone.SaveContainer);
                JObject objectJObject = SavingUtilities.SavePrefabToJObject(sp);
                if (objectJObject != null)
                {
                    // The running index prefix, as in [0]Crate, keeps keys unique when several
                    // objects share a name. Objects that serialize to null are skipped but are
                    // still destroyed when destroy is true.
                    zoneObjects.AddField(string.Format("[{0}]{1}", index++, sp.name), objectJObject);
                }
                // Save passes false so the zones the player is in stay populated after a game
                // save.
                if (destroy)
                {
                    BravaNia.Destroy(sp.gameObject);
                }
            }
            else
            {
                ParentObjectToTransform(sp, SaveDynamicContainer);
            }
        });

        // Second pass: loose objects in the dynamic container that now lie inside this zone are
        // moved into it and saved with it. Index carries on from the first pass.
        SaveDynamicContainer.GetComponentsInChildren<SaveablePrefab>(true).Slinq().ForEach(sp =>
        {
            if (_tileBounds.Contains(sp.transform.position))
            {
                ParentObjectToTransform(sp, zone.SaveContainer);
                JObject objectJObject = SavingUtilities.SavePrefabToJObject(sp);
                if (objectJObject != null)
                {
                    zoneObjects.AddField(string.Format("[{0}]{1}", index++, sp.name), objectJObject);
                }
                if (destroy)
                {
                    BravaNia.Destroy(sp.gameObject);
                }
            }
        });

        town.AddField("Name", zone.gameObject.name);
        town.AddField("Id", zone.Id);
        town.AddField("Version", (float)zone.Version);
        // The current rain value from AtmosphereStorm is stored with the zone.
        town.AddField("Rain", (float)Singleton<AtmosphereStorm>.Instance.Rain);
        town.AddField("Objects", zoneObjects);

        Time.fixedDeltaTime = tempFixed;
        Time.timeScale = temp;

        // Add then assign ensures the entry exists and always ends up holding the new data.
        if(!_zoneSavedObjectsLookup.ContainsKey(zone.gameObject.name))
        {
            _zoneSavedObjectsLookup.Add(zone.gameObject.name, null);
        }

        _zoneSavedObjectsLookup[zone.gameObject.name] = town;
    }

    // Makes its best effort to load the zone and won't fail.
    private void LoadZone(Zone zone, int seed)
    {
        // The indexer throws KeyNotFoundException when LoadObjects created no entry for this zone.
        JObject data = _zoneSavedObjectsLookup[zone.gameObject.name];
        JObject zoneObjectData = data.GetField("Objects");

        // A zone with saved objects is rebuilt from them; otherwise it is generated from the seed
        // and its fog is refreshed.
        if (zoneObjectData != null && !zoneObjectData.IsNull())
        {
            _zoneLoader.LoadZone(zone, data);
        }
        else
        {
            _zoneLoader.GenerateZone(zone, seed);
            zone.UpdateFog();
        }
    }

    private Zone FindClosestZone(Vector3 position)
    {
        Zone closestZone = null;
        // Ties keep the earlier zone. Distance is measured in 3D, including height, and null comes
        // back only when Zones is empty.
        float shortestDistance = Single.PositiveInfinity;

        for (int i = 0; i < Zones.Length; ++i)
        {
            float zoneDistance = Vector3.Distance(position, Zones[i].WorldPosition);

            if(zoneDistance < shortestDistance)
            {
                shortestDistance = zoneDistance;
                closestZone = Zones[i];
            }
        }

        return closestZone;
    }

    private void ParentObjectToTransform(SaveablePrefab sp, Transform parent)
    {
        BaseObject bo = sp as BaseObject;
        if (bo)
        {
            // A BaseObject whose CanParent is false stays where it is; others are detached first,
            // then handed the new parent through TransformParent and Parent().
            if (bo.CanParent)
            {
                bo.transform.parent = null;
                bo.TransformParent = parent;
                bo.Parent();
            }
        }
        else
        {
            sp.transform.parent = parent;
        }
    }

    #endregion

    private AddWaveOverlay AddWaveOverlay(GameObject zone, Texture2D height, Texture2D shore)
    {
        var go = new GameObject("WaveOverlay");
        go.transform.parent = zone.transform;
        go.transform.localPosition = Vector3.zero;

        // The shore mask is the main texture of each layer and the height map is its mask. The
        // layer alphas are zero, the normal mask alpha is 0.5, and the clip layer uses only the
        // shore texture.
        var wave_overlay = go.AddComponent<AddWaveOverlay>();
        wave_overlay.width = ZONE_SIZE;
        wave_overlay.height = ZONE_SIZE;
        wave_overlay.heightTexture = new OverlayHeightTexture();
        wave_overlay.heightTexture.tex = shore;
        wave_overlay.heightTexture.mask = height;
        wave_overlay.heightTexture.alpha = 0;
        wave_overlay.heightTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
        wave_overlay.normalTexture = new OverlayNormalTexture();
        wave_overlay.normalTexture.tex = shore;
        wave_overlay.normalTexture.mask = height;
        wave_overlay.normalTexture.alpha = 0;
        wave_overlay.normalTexture.maskAlpha = 0.5f;
        wave_overlay.normalTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
        wave_overlay.foamTexture = new OverlayFoamTexture();
        wave_overlay.foamTexture.tex = shore;
        wave_overlay.foamTexture.mask = height;
        wave_overlay.foamTexture.alpha = 0;
        wave_overlay.foamTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
        wave_overlay.clipTexture = new OverlayClipTexture();
        wave_overlay.clipTexture.tex = shore;
        wave_overlay.clipTexture.ignoreQuerys = true;

        return wave_overlay;
    }

    public static void SetWorldSeed(string seed)
    {
        int parsedSeed;
        // Null, empty, non-numeric and "0" all fall back to Environment.TickCount: "abc" gives a
        // tick-based seed, while "42" gives 42. Zero therefore always means random.
        if (string.IsNullOrEmpty(seed) || !int.TryParse(seed, out parsedSeed) || parsedSeed == 0)
        {
            WORLD_SEED = Environment.TickCount;
            Debug.Log("StrandedWorld::SetWorldSeed:: Random [" + WORLD_SEED + "]");
        }
        else
        {
            WORLD_SEED = parsedSeed;
            Debug.Log("StrandedWorld::SetWorldSeed:: Custom [" + WORLD_SEED + "]");
        }
    }

    public System.Random GenerateLocalSeed(Vector3 objectPosition, int addedValue = 0)
    {
        var origin = Vector3.zero;
        var point = new Vector3(objectPosition.x, 0, objectPosition.z);

        // The seed comes from the truncated angle in degrees and the truncated distance in the XZ
        // plane. For (10, 5, 10): angle 45, distance 14.14 becomes 14, so the seed is WORLD_SEED +
        // 59 + addedValue. The same position always gives the same sequence, while different
        // positions whose sums match share one.
        var angle = Mathf.Atan2(point.z - origin.z, point.x - origin.x) * 180 / Mathf.PI;
        int distance = (int)Vector3.Distance(origin, point);
        return new System.Random(WORLD_SEED + (int)angle + distance + addedValue);
    }

    #region ISaveable

    public JObject Save()
    {
        JObject value = new JObject();
        value.AddField("WorldSeed", JSerializer.Serialize(WORLD_SEED));
        value.AddField("PlayerPosition", JSerializer.Serialize(_playerTransform.position));
        // _currentZone must already be set, so this is only valid after the starting zone is
        // initialized.
        value.AddField("PlayerZoneId", JSerializer.Serialize(_currentZone.Id));

        JObject zonesData = new JObject();
        int zoneIndex = 0;

        // Loaded zones are refreshed without destroying their objects, so the lookup holds current
        // data for them.
        for(int index = 0; index < Zones.Length; ++index)
        {
            Zone zone = Zones[index];
            if(zone.Loaded)
            {
                SaveZone(zone, false);
            }
        }

        // Entries are written as [0]Zone, [1]Zone and so on; LoadObjects pairs the nth child with
        // the nth grid cell.
        _zoneSavedObjectsLookup.Slinq().ForEach(zone =>
        {
            zonesData.AddField(string.Format("[{0}]{1}", zoneIndex++, "Zone"), zone.Value);
        });

        value.AddField("Zones", zonesData);
        return value;
    }

    /// <summary>
    /// Loading a save through this synchronous method does nothing; saved state is applied only
    /// through LoadAsync.
    /// </summary>
    public void Load(JObject data)
    {
    }

    public float LoadAsync(JObject data)
    {
        // Runs the sequence as a Timing coroutine and returns the value from Timing.WaitUntilDone,
        // so the caller can yield on it.
        return Timing.WaitUntilDone(Timing.RunCoroutine(LoadAsync_Sequence(data)));
    }

    public IEnumerator<float> LoadAsync_Sequence(JObject data)
    {
        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING WORLD"));
        // Each yield hands a frame back after the progress event is raised.
        yield return 0f;

        LoadWorld();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING OBJECTS"));
        yield return 0f;

        // LoadObjects reads the save file again through SaveManager rather than taking it from
        // data.
        LoadObjects();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING CURRENT ZONE"));
        yield return 0f;

        // Only PlayerPosition is read from data here; the starting zone is the one closest to that
        // position.
        Vector3 playerPosition = JSerializer.Deserialize<Vector3>(data.GetField("PlayerPosition"));
        InitializeZones();
        Zone zone = FindClosestZone(playerPosition);
        InitializeStartingZone(zone);

        if (zone)
        {
            JObject zoneDataJObject = _zoneSavedObjectsLookup[zone.gameObject.name];
            JObject zoneJObject = zoneDataJObject.GetField("Objects");

            if (zoneJObject != null && !zoneJObject.IsNull())
            {
                // Unlike PollZones, the starting zone is loaded here before the world is
                // announced.
                yield return _zoneLoader.LoadZoneAsync(zone, zoneDataJObject);
            }
            else
            {
                Debug.LogError("StrandedWorld::LoadAsync:: Zone [" + zone.ZoneName + "] [Objects] field is null or empty.");
            }

            // Marked loaded even when its Objects field was empty, so PollZones will not generate
            // it again.
            zone.Loaded = true;
        }
        else
        {
            Debug.LogError("StrandedWorld::LoadAsync:: Something went wrong. No starting zone was found.");
        }

        InvokeRepeating("PollZones", 0.3f, 0.3f);

        OnWorldGenerated();
        OnBiomeChanged();

        // Tells Start that the world already exists.
        _loaded = true;
        Debug.Log("StrandedWorld::LoadAsync:: Loaded world.");
    }

    #endregion
}
