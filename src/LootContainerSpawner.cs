/*
 * Places at most one loot container at each spawn point, picked by a weighted roll from a
 * generator seeded with the spawner's position. Fresh spawners roll in Start, while loaded ones
 * skip that and only restore their transform, the generated flag, the shipwreck marker and the LOD
 * controller. Spawned objects with an InteractiveObject are reparented to the spawner's parent.
 */
using System;
using Prinelix;
using Prinelix.Debugging;
using Prinelix.Rendering;
using Prinelix.Sandbox;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Sunlight;
using Prinelix.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class LootContainerSpawner : SaveablePrefab
{
	[HideInInspector]
	public bool debugGizmos;

	private bool _containersGenerated;
	[SerializeField] private Transform _shipwreckMarker;
	[PREFAB_PROCESSOR_GetComponent]
	[SerializeField] private LodController _lodController;

	[Serializable]
	public class Spawn
	{
		[HideInInspector]
		public string Name;
		[HideInInspector]
		public Transform position;
		public Container[] containers;
		[HideInInspector]
		public bool occupied;
	}

	[Serializable]
	public class Container
	{
		[HideInInspector]
		public string Name;
		public GameObject prefab;
		public float rarity;
	}
    [SerializeField] private List<Spawn> _containerSpawn;
    public List<Spawn> containerSpawn { get { return _containerSpawn; } }

	private void Start ()
	{
        debugGizmos = false;
        // will not spawn while the level is loading
        if (LevelLoader.IsLoading)
		{
			return;
		}
		SpawnContainers();
		// The marker is kept under the spawner at a fixed height of 0.2.
		if (_shipwreckMarker)
		{
            _shipwreckMarker.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        }
	}

	private void SpawnContainers()
	{
		System.Random rng = Singleton<StrandedWorld>.Instance.GenerateLocalSeed(transform.position);

		foreach (Spawn point in containerSpawn)
		{
			// Integer division makes rand a whole number from 0 to 99; a draw of 537 gives 53.
			float rand = (rng.Next(1000) / 10);
			float weight = 0;

			// Rarities act as consecutive ranges: with rarities 30 and 50, a roll of 53 misses the
			// first range (up to 30) and lands in the second (up to 80). If the rarities add up to
			// less than the roll, nothing spawns at this point.
			foreach (Container spawn in point.containers)
			{
				if (rand <= weight + spawn.rarity && !point.occupied)
				{
					var go = (GameObject)Instantiate(spawn.prefab, point.position.position, point.position.rotation);
					go.transform.position = point.position.position;
					go.transform.rotation = point.position.rotation;
					InteractiveObject InteractiveObject = go.GetComponent<InteractiveObject>();
					if (InteractiveObject)
					{
						InteractiveObject.transform.parent = transform.parent;

						InteractiveObject.TransformParent = transform.parent;
					}
					// Marking the point occupied stops later containers in the list from also
					// spawning here.
					point.occupied = true;
				}
				weight += spawn.rarity;
			}
		}
		_containersGenerated = true;
	}

    public override JObject Save()
    {
        
		JObject data = base.Save();

		JObject transformData = JSerializer.Serialize(transform);
		// Stored under the component's type name, which Load reads back with the same key.
		data.AddField(transform.GetType().Name, transformData);

		data.AddField("containersGenerated", JSerializer.Serialize(_containersGenerated));
       
        return data;
	}

	public override void Load(JObject data)
	{	
        base.Load(data);

		if (data != null && !data.IsNull())
        {
			JObject transformData = data.GetField(transform.GetType().Name);
            JSerializer.DeserializeInto(transformData, transform);
			bool containersGenerated = data.GetField("containersGenerated").GetValue <bool>();
			_containersGenerated = containersGenerated;
        }
        if (_shipwreckMarker)
        {
            _shipwreckMarker.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        }	
        if(_lodController != null)
        {
            _lodController.Initialize();
        }
    }
}
