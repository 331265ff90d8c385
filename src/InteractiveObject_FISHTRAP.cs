/*
 * Runs a baited fish trap. Giving it a food item that is not a fish makes the holder drop the
 * item, fixes it at the bait point and starts a repeating poll. Each poll, every 15 game minutes,
 * checks whether the trap sits below the ocean surface at its position. Out of water the timer
 * restarts; after more than three game hours underwater, a random fish of the current biome whose
 * height range fits the trap replaces the bait and polling stops. Interacting hands the bait or
 * the catch back to the player and resets the trap. Save stores the start time, the catch flag and
 * the bait reference, and Load reattaches the bait after deferred loading, resuming the poll only
 * if nothing was caught.
 */
using Prinelix;
using Prinelix.AI;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Smooth.Slinq;
using System;
using UnityEngine;
using static Zone;

public class InteractiveObject_FISHTRAP : ConstructionObject
{
	const float POLL_INTERVAL_MINUTES = 15f;
	const float HOURS_TO_CATCH = 3f;

	[SerializeField] Transform _foodPlacementPos;

	InteractiveObject _currentBait;
	DateTime _startedTime;
	bool _caughtFish = false;
	/// <summary>
	/// Kept from Awake so the label can be rebuilt as "name - bait" on attach and put back on
	/// detach.
	/// </summary>
	string _originalDisplayName;

	protected override void Awake()
	{
		base.Awake();

		_originalDisplayName = DisplayName;
	}

	public override bool Interact()
	{
		return Detach();
	}

	public override bool InteractWithObject(IBase obj)
	{
		if (!_currentBait)
		{
			var food = obj as InteractiveObject_FOOD;
			// Fish and lion fish items are refused, so a caught fish cannot be used to bait the
			// trap again.
			if (food && food.CType.IType != InteractiveObjectType.ANIMALS_FISH && food.CType.IType != InteractiveObjectType.ANIMALS_LION_FISH)
			{
				// The holder drops the item before the trap reparents it.
				FISingleton<Holder>.Instance.DropCurrent();
				Attach(food);
				SetTrap();
				return true;
			}
		}

		return false;
	}

	private void Attach(InteractiveObject food)
	{
		_currentBait = food;
		_currentBait.DisablePhysics();
		_currentBait.transform.parent = _foodPlacementPos;
		_currentBait.TransformParent = _foodPlacementPos;
		_currentBait.transform.localPosition = Vector3.zero;
		_currentBait.transform.localRotation = Quaternion.identity;

		Selecting.DisplayName = _originalDisplayName + " - " + _currentBait.DisplayName;
	}

	/// <summary>
	/// Detach only succeeds if the holder accepts the item; otherwise the bait stays and the trap
	/// keeps polling.
	/// </summary>
	private bool Detach()
	{
		if (_currentBait && FISingleton<Holder>.Instance.Pickup(_currentBait))
		{
			_currentBait.CanPickUp = true;
			_currentBait.CanDrag = true;
			_currentBait = null;
			_caughtFish = false;
			CancelInvoke("PollTrap");

			Selecting.DisplayName = _originalDisplayName;

			return true;
		}

		return false;
	}

	void SetTrap()
	{
		_startedTime = GameTime.Now;
		// The first poll runs at once, then every 15 game minutes, with OneGameMinute converting
		// each game minute to the repeat interval.
		InvokeRepeating("PollTrap", 0f, POLL_INTERVAL_MINUTES * GameTime.OneGameMinute);
	}

	void PollTrap()
	{
		float waterLevel = Ceto.Ocean.Instance.QueryWaves(transform.position.x, transform.position.z);
		if (transform.position.y < waterLevel)
		{
			float minutesSince = GameTime.GetMinutesSince(_startedTime);
			// Example: 181 minutes underwater is more than 3 × 60 = 180, so a catch is tried; at
			// exactly 180 it is not.
			if (minutesSince > HOURS_TO_CATCH * 60f)
			{
				TrapCaught();
			}
		}
		else
		{
			// Leaving the water restarts the whole three-hour wait instead of pausing it.
			_startedTime = GameTime.Now;
		}
	}

	void TrapCaught()
	{
		float height = transform.position.y;
		var levels = Singleton<FishSystem>.Instance.ActualFish;
		BiomeType biome = Singleton<StrandedWorld>.Instance.CurrentBiome;
		// Flattens the active fish of every population in the biome and keeps those that pass the
		// height test. Ordering by a random value shuffles them, so FirstOrDefault gives a random
		// match, or null if none match.
		Fish selectedFish = levels[biome].Slinq().Select(fishPop => fishPop.ActiveFish).SelectMany(fishList => fishList.Slinq().Where(fish => fish.MinimumHeight > height && fish.MaximumHeight < height)).OrderBy(fish => UnityEngine.Random.value).FirstOrDefault();
		if (selectedFish)
		{
			var ito = selectedFish.InteractiveObject as InteractiveObject_FISH;
			CatchFish(ito);
		}
		else
		{
			// With no suitable fish, the three-hour wait starts again from now.
			_startedTime = GameTime.Now;
		}
	}

	void CatchFish(InteractiveObject_FISH fish)
	{
		_currentBait.gameObject.Destroy();
		// The caught fish leaves its school and takes the bait's place.
		fish.Kill();
		_currentBait = fish;
		_currentBait.SetRenderer(true);
		Attach(_currentBait);
		// Once this is set, Load does not restart polling, so a trap holding a catch stays idle
		// until it is emptied.
		_caughtFish = true;
		CancelInvoke("PollTrap");
	}

	public override JObject Save()
	{
		JObject json = base.Save();
		json.AddField("StartedTime", JSerializer.Serialize(_startedTime));
		json.AddField("CaughtFish", _caughtFish);
		if (_currentBait)
		{
			json.AddField("CurrentBait", JSerializer.Serialize(_currentBait.ReferenceId));
		}
		return json;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		DateTime startedTime = JSerializer.Deserialize<DateTime>(data.GetField("StartedTime"));
		_startedTime = startedTime;

		bool caughtFish = data.GetField("CaughtFish").GetValue<bool>();
		_caughtFish = caughtFish;

		JObject currentBaitData = data.GetField("CurrentBait");
		if (currentBaitData)
		{
			string baitReferenceId = currentBaitData.GetValue<string>();
			// The lookup is deferred until loading finishes, because the bait object may not exist
			// yet; it is then found by its reference id.
			LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
			{
				InteractiveObject storedBait = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(baitReferenceId);
				if (storedBait)
				{
					Attach(storedBait);

					if (!_caughtFish)
					{
						SetTrap();
					}
				}
			});
		}
	}
}
