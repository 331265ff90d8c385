/*
 * Controls one terrain zone's distant rendering: once loading finishes it polls the player's
 * horizontal distance and swaps the zone's billboardable objects for pooled terrain imposters
 * while the player is in a middle band of distances. Initialize must run first, since it supplies
 * the player transform and data provider that the repeating polls read. PollDistance refreshes the
 * shared _distance and the stipple values every 0.06 s, and PollImposters reads that distance
 * every 0.5 s to build or pool imposters. Imposters come either from saved JSON object data or
 * from the live Billboardables list, depending on HasSaved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Rendering;
using Prinelix.Serialization.Json;
using Ceto;
using Prinelix.Terrain;
using Prinelix.Utilities;

public class Zone : MonoBehaviour, IImposterController
{
    public enum BiomeType
    {
        RANDOM,
        DEEP_SEA,
        MEDIUM,
        SHALLOW,
        ISLAND,
        ISLAND_SMALL,
        ISLAND_ROCK,
        BEACH
    }

    [SerializeField]
    private Terrain _terrain;
    [SerializeField]
    private BiomeType _biome;

    public Transform SaveContainer;
    public string ZoneName;
    public string Id;
    public int Version;

    /// <summary>
    /// Together these define the imposter band: imposters are built when 189 &lt; distance &lt; 840
    /// (VIEW_DISTANCE plus LOADING_BUFFER) and pooled outside it.
    /// </summary>
    private const float VIEW_DISTANCE = 800f;
    private const float LOADING_BUFFER = 40f;
    private const float ACTIVATION_DISTANCE = 189f;

    /// <summary>
    /// Distance reference point, set in Awake to the transform position shifted 250 units on both x
    /// and z.
    /// </summary>
    private Vector3 _worldPosition;
    private FogVolume _fog;
    private TerrainData _terrainData;
    private GenerationPoints[,] _generationPoints;
    private List<LodController> _billboardables = new List<LodController>();
    private List<TerrainImposter> _activeImposters = new List<TerrainImposter>();
    [SerializeField]
    private Transform _proxyContainer;
    private IZoneDataProvider _zoneDataProvider;

    private Transform _player;
    private float _distance;
    /// <summary>
    /// True while this zone's imposters are built, so each entry into the band builds them once and
    /// each exit pools them once.
    /// </summary>
    private bool _billboarding;
    /// <summary>
    /// Set by Enter and cleared by Exit; while false the stipple value is 0 and the global shader
    /// value is left alone.
    /// </summary>
    private bool _stipple;

    public Terrain Terrain { get { return _terrain; } }
    public TerrainData TerrainData { get { return _terrainData; } }
    public BiomeType Biome { get { return _biome; } set { _biome = value; } }

    public bool Loaded { get; set; }
    public bool HasSaved { get; set; }
    public bool Discovered { get; set; }

    public Vector3 WorldPosition { get { return _worldPosition; } }
    public GenerationPoints[,] GenerationPoints { get { return _generationPoints; } }
    public AddWaveOverlay WaveOverlay { get; set; }
    public int Rain { get; set; }
    public Transform ProxyContainer { get { return _proxyContainer; } }
    public IList<LodController> Billboardables { get { return _billboardables; } }

    public event EmptyEventHandler ActivateImposter;
    protected virtual void OnActivateImposter() { if (ActivateImposter != null) ActivateImposter(); }

    public event EmptyEventHandler DeactivateImposter;
    protected virtual void OnDeactivateImposter() { if (DeactivateImposter != null) DeactivateImposter(); }

    void Awake()
    {
        _worldPosition = transform.position;
        _worldPosition.x += 250f;
        _worldPosition.z += 250f;
    }

    public void Initialize()
    {
        _zoneDataProvider = StrandedWorld.Instance;
        _player = PlayerMovement.Instance.transform;
        // Polling is deferred to a coroutine so no distance checks run while LevelLoader reports
        // loading.
        StartCoroutine(WaitForLoad());
    }

    IEnumerator WaitForLoad()
    {
        while (LevelLoader.IsLoading)
            yield return null;
        // PollDistance runs more often than PollImposters and is the only writer of _distance,
        // which PollImposters reads.
        InvokeRepeating("PollDistance", 0f, 0.06f);
        InvokeRepeating("PollImposters", 0f, 0.5f);
    }

    void OnDestroy()
    {
        // Dropping the subscribers stops this destroyed zone from keeping references to their
        // handlers.
        ActivateImposter = null;
        DeactivateImposter = null;
    }

    public void SetupZone()
    {
        Loaded = false;
        _terrain.detailObjectDistance = 45f;
        _terrain.heightmapPixelError = 15f;
        _terrainData = Terrain.terrainData;
        // The grid data is computed while the terrain data is known, before the zone object is
        // deactivated.
        _generationPoints = ZoneObjectGenerator.GenerateGridData(this);
        gameObject.SetActive(false);
    }

    public void Enter()
    {
        _stipple = true;
    }

    public void Exit()
    {
        _stipple = false;
    }

    void PollDistance()
    {
        _distance = Vector3Tools.DistanceOnAxis(_player.position, _worldPosition, Vector3Tools.xz);
        UpdateStippling();
    }

    void PollImposters()
    {
        var atActivationDistance = _distance > ACTIVATION_DISTANCE;
        var atImposterDistance = _distance < VIEW_DISTANCE;
        var inRange = _distance < VIEW_DISTANCE + LOADING_BUFFER;
        // Example: a distance of 500 is above 189 and below 840, so imposters are built if none
        // are active.
        if (atActivationDistance && inRange)
        {
            if (!_billboarding)
            {
                // Saved zones rebuild imposters from stored object data; if no "Objects" field is
                // found, _billboarding stays false and the check repeats on the next poll.
                if (HasSaved)
                {
                    var data = _zoneDataProvider.GetZoneData(this);
                    var zoneObjectData = data.GetField("Objects");
                    if (zoneObjectData != null && !zoneObjectData.IsNull())
                    {
                        LoadImposters(zoneObjectData);
                        OnActivateImposter();
                        _billboarding = true;
                    }
                }
                else if (_billboardables.Count > 0)
                {
                    CreateImposters();
                    OnActivateImposter();
                    _billboarding = true;
                }
            }
        }
        else if (!atActivationDistance || !atImposterDistance)
        {
            if (_billboarding)
            {
                PoolImposters();
                OnDeactivateImposter();
                _billboarding = false;
            }
        }
    }

    void CreateImposters()
    {
        for (var i = 0; i < _billboardables.Count; i++)
        {
            var billboardable = _billboardables[i];
            if (billboardable.TerrainBillboard && billboardable.BillboardLOD.ObjectsToBillboard.Count > 0)
            {
                // Live objects use their own world position and rotation, while scale is copied as
                // a local value under the proxy container.
                var imposter = CreateImposter(_proxyContainer, billboardable.transform);
                InitializeImposter(billboardable, imposter);
                _activeImposters.Add(imposter);
            }
        }
    }

    void LoadImposters(JObject zoneObjectData)
    {
        for (var i = 0; i < zoneObjectData.Children.Count; i++)
        {
            var obj = zoneObjectData.Children[i];
            var prefabData = obj.GetField("prefab");
            if (prefabData != null)
            {
                var name = prefabData.GetValue<string>();
                // Each saved entry's prefab id is resolved to a prefab LOD controller; entries
                // with no id, no controller or nothing to billboard are skipped.
                var billboardable = BillboardPrefabManager.Instance.GetLODControllerFromPrefabId(name);
                if (billboardable != null && billboardable.TerrainBillboard && billboardable.BillboardLOD.ObjectsToBillboard.Count > 0)
                {
                    var transformData = obj.GetField(typeof(Transform).Name);
                    var imposter = CreateImposter(SaveContainer, transformData);
                    InitializeImposter(billboardable, imposter);
                    _activeImposters.Add(imposter);
                }
            }
        }
    }

    TerrainImposter CreateImposter(Transform container, JObject transformData)
    {
        var imposter = TerrainImposterManager.Instance.PopImposter();
        // Parenting to the save container first makes the deserialized transform resolve relative
        // to it; passing true on the reparent keeps that world pose under the proxy container.
        imposter.transform.SetParent(container);
        JSerializer.DeserializeInto(transformData, imposter.transform);
        imposter.transform.SetParent(_proxyContainer, true);
        return imposter;
    }

    TerrainImposter CreateImposter(Transform container, Transform owner)
    {
        var imposter = TerrainImposterManager.Instance.PopImposter();
        imposter.transform.SetParent(container);
        imposter.transform.position = owner.transform.position;
        imposter.transform.rotation = owner.transform.rotation;
        imposter.transform.localScale = owner.transform.localScale;
        return imposter;
    }

    void InitializeImposter(LodController billboardable, TerrainImposter imposter)
    {
        for (var i = 0; i < billboardable.BillboardLOD.ObjectsToBillboard.Count; i++)
        {
            var renderableObject = billboardable.BillboardLOD.ObjectsToBillboard[i];
            var proxy = TerrainImposterManager.Instance.GetRendererableProxy(renderableObject);
            // Each proxy copies its source mesh renderer's local pose, so the imposter reproduces
            // the object's layout relative to its root.
            proxy.transform.SetParent(imposter.transform);
            proxy.transform.localPosition = renderableObject.MeshRenderer.transform.localPosition;
            proxy.transform.localRotation = renderableObject.MeshRenderer.transform.localRotation;
            proxy.transform.localScale = renderableObject.MeshRenderer.transform.localScale;

            imposter.RenderableProxies.Add(proxy);
        }
        imposter.maxTextureSize = billboardable.BillboardLOD.TextureSize;
        // The imposter's maximum distance is tied to the same 189 threshold that starts imposter
        // building.
        imposter.maxDistance = ACTIVATION_DISTANCE;
        imposter.angleTolerance = 15f;
        imposter.distanceTolerance = 30f;
        imposter.Initialize(this);
    }

    void PoolImposters()
    {
        for (var i = 0; i < _activeImposters.Count; i++)
            TerrainImposterManager.Instance.PushImposter(_activeImposters[i]);
        // Clearing the list after returning every imposter keeps the next activation from
        // stippling or pooling stale entries.
        _activeImposters.Clear();
    }

    void UpdateStippling()
    {
        var stipple = GetStipplingValue();

        for (var i = 0; i < _activeImposters.Count; i++)
        {
            var imposter = _activeImposters[i];
            // Per-imposter materials are updated on every distance poll, even when Enter has not
            // been called, in which case they receive 0.
            imposter.Proxy.quad.sharedMaterial.SetFloat("_NEWStipple", stipple);
        }

        if (!_stipple)
            return;
        Shader.SetGlobalFloat("_NEWImposterStipple", stipple);
    }

    float GetStipplingValue()
    {
        if (_stipple)
        {
            // The distance beyond 189 is clamped to 0..60 before being normalized over that range
            // and subtracted from 1; for example, a distance of 219 gives 30 and a distance of 300
            // gives 60.
            var a = Mathf.Clamp(_distance - ACTIVATION_DISTANCE, 0f, 60f);
            var stipple = 1f - PrinelixMath.Normalize(a, 0f, 60f);
            return stipple;
        }

        return 0f;
    }

    public void UpdateFog()
    {
    }

    void UpdateFog_UpdateCallback(float value)
    {
    }

    void UpdateFog_CompleteCallback()
    {
    }
}
