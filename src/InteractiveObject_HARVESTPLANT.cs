/*
 * Makes a plant that regrows. It counts as grown once more than 48 game hours have passed since
 * its start time, and an hourly check switches the full and harvested models and the colliders to
 * match. Damage only lands while the plant is grown; when health runs out it spawns the harvest
 * items, restores health, shows the harvested state and restarts the clock. The start time is
 * saved, and a fresh spawn or missing save data starts the plant already grown.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix;

public class InteractiveObject_HARVESTPLANT : InteractiveObject
{
	const float HOURS_TO_GROW = 48f;
	[SerializeField] int _rewardAmount = 1;
	[SerializeField] GameObject[] _harvestPrefabs;
	[SerializeField] Transform _harvestPrefabsPosition;

	//animation/rendering
	[SerializeField] GameObject _fullModel;
	[SerializeField] GameObject _harvestedModel;

	System.DateTime _startedTime;

	protected override void Start()
	{
		base.Start();

		// During a level load, Load sets the start time and starts polling, so Start does neither.
		if (LevelLoader.IsLoading)
		{
			return;
		}

		_startedTime = GameTime.Now.RemoveHours(HOURS_TO_GROW * 2); //this makes sure the plants start grown in the world
		Initialize();
	}

	void Initialize()
	{
		InvokeRepeating("PollGrowth", 0, 1 * GameTime.OneGameHour);
	}

	public override void Damage(float damage)
	{
		// Damage to an ungrown plant is ignored, so a plant cannot be harvested twice in one
		// growth cycle.
		bool grown = GameTime.GetHoursSince(_startedTime) > HOURS_TO_GROW;
		if (grown)
		{
			HealthPoints -= damage;
			if (HealthPoints <= 0)
			{
				SpawnHarvest();
			}
		}
	}

	void PollGrowth()
	{
		bool shouldBeGrown = GameTime.GetHoursSince(_startedTime) > HOURS_TO_GROW;
		UpdateTree(shouldBeGrown);
	}

	void SpawnHarvest()
	{
		HealthPoints = OriginalHealthPoints;
		// Spawns _rewardAmount copies of each prefab. For example, two prefabs with a reward of 3
		// give six items, each offset up to 0.2 sideways and up to 0.2 above the spawn point.
		for (int i = 0; i < _harvestPrefabs.Length; i++)
		{
			for (int j = 0; j < _rewardAmount; j++)
			{
				Instantiate(_harvestPrefabs[i], _harvestPrefabsPosition.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.0f, 0.2f), Random.Range(-0.2f, 0.2f)), _harvestPrefabsPosition.rotation);
			}
		}

		transform.CheckForProjectilesInChildren();
		UpdateTree(false);
		// Resetting the start time makes the hourly check report the plant as not grown until 48
		// more hours pass.
		_startedTime = GameTime.Now;
	}

	void UpdateTree(bool grown)
	{
		_fullModel.SetActive(grown);
		if(_harvestedModel)
			_harvestedModel.SetActive(!grown);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = grown;
		}
	}

	public override JObject Save()
	{
		JObject json = base.Save();
		json.AddField("StartedTime", JSerializer.Serialize(_startedTime));
		return json;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		JObject startedTimeData = data.GetField("StartedTime");
		if (startedTimeData)
		{
			_startedTime = JSerializer.Deserialize<System.DateTime>(startedTimeData);
		}
		else
		{
			_startedTime = GameTime.Now.RemoveHours(HOURS_TO_GROW * 2);
		}

		Initialize();
	}
}
