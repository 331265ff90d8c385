/*
 * Structure piece that spawns optional objects at set points when it is placed outside level
 * loading. It saves its transform and sea-ladder flag on top of the SaveablePrefab data, and Load
 * restores both before applying the ladder and LOD setup.
 */
using Prinelix;
using Prinelix.Serialization.Json;

using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Core game object for modularity.
/// The modules are the core building blocks of the structures.
/// </summary>
public class Module : SaveablePrefab
{
    public string[] Tags;

    [Serializable]
    public class Spawn
    {
        public string Name;
        public Transform Position;
        public GameObject Obj;
        public float SpawnChance;
    }

    [SerializeField]
    private List<Spawn> _objectSpawn = null;

    public List<Spawn> ObjectSpawn
    {
        get
        {
            return _objectSpawn;
        }
    }

    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Prinelix.Rendering.LodController _lodController = null;

    /// <summary>
    /// Returns connectors on this object and its active children, since GetComponentsInChildren
    /// skips inactive objects by default.
    /// </summary>
    public ModuleConnector[] GetExits()
    {
        return GetComponentsInChildren<ModuleConnector>();
    }

    public GameObject FortLadder;

    private bool _seaLadderAccess = false;

    public void Start()
    {
        if (LevelLoader.IsLoading) return;

        if (_objectSpawn.Count > 0)
        {
            SpawnObjects();
        }
    }

    private void SpawnObjects()
    {
        System.Random random = Singleton<StrandedWorld>.Instance.GenerateLocalSeed(transform.position, 0);

        foreach (Spawn obj in _objectSpawn)
        {
            // Next(1000) gives 0 to 999 and integer division drops the remainder, so chance is a
            // whole number from 0 to 99. For example, a draw of 537 gives 53, which passes any
            // SpawnChance of 53 or more.
            float chance = random.Next(1000) / 10;

            if (chance <= obj.SpawnChance)
            {
                GameObject gObj = (GameObject)Instantiate(obj.Obj, obj.Position.position, obj.Position.rotation);
                gObj.transform.position = obj.Position.position;
                gObj.transform.rotation = obj.Position.rotation;

                InteractiveObject script = gObj.GetComponent<InteractiveObject>();
                if (script != null)
                {
                    // Spawned objects with an InteractiveObject become siblings of this module
                    // under its parent, while the others stay at the scene root.
                    script.transform.parent = this.transform.parent;
                    script.TransformParent = this.transform.parent;
                }
            }
        }
    }

    public void SetUpSupport(bool seaLadderAccess = false)
    {
        _seaLadderAccess = seaLadderAccess;

        // The flag is stored before this check, so Save still records it when no ladder object is
        // assigned.
        if (FortLadder == null) return;

        FortLadder.SetActive(seaLadderAccess);
    }

    public override JObject Save()
    {
        JObject data = base.Save();

        JObject transform = JSerializer.Serialize(base.transform);
        data.AddField(base.transform.GetType().Name, transform);

        data.AddField("hasLadder", JSerializer.Serialize(_seaLadderAccess));

        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        // With null or JSON-null data, the current flag is kept and only the ladder and LOD setup
        // below run.
        if (data != null && !data.IsNull())
        {
            JObject transformObj = data.GetField(base.transform.GetType().Name);
            JSerializer.DeserializeInto(transformObj, base.transform);

            bool hasLadder = data.GetField("hasLadder").GetValue<bool>();

            _seaLadderAccess = hasLadder;
        }

        SetUpSupport(_seaLadderAccess);

        if (_lodController != null)
        {
            _lodController.Initialize();
        }
    }
}
