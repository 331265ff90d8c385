/*
 * A buildable rain collector holds one drink container and adds servings to it while the current
 * weather has full humidity. Start, or Load during level loading, calls Initialize, which
 * subscribes to the storm's weather start and stop events. The start handler schedules repeated
 * CollectRain calls, and the stop handler cancels them and stops the audio. Interacting attaches
 * or detaches the container, updating the water UI and the collector's display name. Save stores
 * the container's reference id, and Load resolves it in a deferred step, reattaches it and adds
 * servings based on a rain difference.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;

namespace Prinelix.Crafting
{	
	public class Constructing_RAIN_COLLECTOR : Constructing, IInteractable
	{
		/// <summary>
		/// Game minutes between servings. It is multiplied by GameTime.OneGameMinute for
		/// InvokeRepeating and is also the divisor in the catch-up calculation in Load.
		/// </summary>
		private const float INCREMENT_INTERVAL_MINUTES = 14f;
		
		[SerializeField]
		private Transform _containerPosition;
		
		[SerializeField]
		private AudioSource _collectingAudio;
		
		[SerializeField]
		private WaterUI _waterUI;
		
		[SerializeField]
		private bool _canInteract;
		
		/// <summary>
		/// Captured in Awake before any container is attached, so Detach can restore the name after
		/// Attach has appended the container's name to it.
		/// </summary>
		private string _originalDisplayName;

		public bool CanInteract { get { return _canInteract; } set { _canInteract = value; } }
		
		public InteractiveObject_FOOD Container { get; set; }
		
		protected override void Awake()
		{
			base.Awake ();
			
			_originalDisplayName = Selecting.DisplayName;
		}

		protected override void Start()
		{
			base.Start ();
			
			// While a level is loading, Start skips this step because Load calls Initialize
			// itself, so the weather handlers are subscribed once.
			if (!LevelLoader.IsLoading)
			{
				Initialize();
			}
			
		}
		
		private void Initialize()
		{
			if (Singleton<AtmosphereStorm>.Instance)
			{
				Singleton<AtmosphereStorm>.Instance.WeatherStarted += Atmosphere_WeatherStarted;
				Singleton<AtmosphereStorm>.Instance.WeatherStopped += Atmosphere_WeatherStopped;
				
				// If weather is already under way, the start handler runs at once, so collection
				// begins without waiting for the next WeatherStarted event.
				if (Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent)
				{
					Atmosphere_WeatherStarted(Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent);
				}
			}
		}
		
		void OnDestroy()
		{
			if (Singleton<AtmosphereStorm>.Instance)
			{
				Singleton<AtmosphereStorm>.Instance.WeatherStarted -= Atmosphere_WeatherStarted;
				Singleton<AtmosphereStorm>.Instance.WeatherStopped -= Atmosphere_WeatherStopped;
			}
		}
		
		public bool Interact()
		{
			return Detach();
		}
		
		public bool InteractWithObject(IBase obj)
		{
			InteractiveObject_FOOD container = obj as InteractiveObject_FOOD;
			// A non-food object falls through to Interact, which tries to detach. A food item of
			// another type, or any food item while the slot is full, returns false.
			if (container)
			{
				if (!Container && (container.CType.IType == InteractiveObjectType.FOOD_WATER_BOTTLE ||
						container.CType.IType == InteractiveObjectType.TOOLS_BUCKET ||
						container.CType.IType == InteractiveObjectType.FOOD_COCONUT_DRINKABLE))
				{
					Attach(container);
					return true;
				}
			}
			else
			{
				return Interact();
			}
			
			return false;
		}
		
		private void Attach(InteractiveObject_FOOD container)
		{
			// The held item is dropped first, and physics is then disabled so the container stays
			// fixed at the slot.
			FISingleton<Holder>.Instance.DropCurrent();
			
			Container = container;
			Container.DisablePhysics();
			
			// Subtracting the anchor's local position puts the anchor, not the pivot, at
			// _containerPosition. For example, an anchor at (0, 0.1, 0) puts the pivot 0.1 below
			// the slot.
			Container.transform.position = _containerPosition.position -
				(Container.AttachingAnchor ? Container.AttachingAnchor.localPosition : Vector3.zero);
			Container.transform.rotation = _containerPosition.rotation;
			
			_waterUI.Show();
			// The UI is set up with the capacity first and the current fill second.
			_waterUI.Initialize(Container.OriginalServings);
			_waterUI.Refresh(Container.Servings);
			
			Selecting.DisplayName = _originalDisplayName + " - " + Container.Selecting.DisplayName;
		}
		
		private bool Detach()
		{
			// Detaching needs a container and a successful pickup by the Holder. If the pickup
			// fails, the container stays attached and the UI is unchanged.
			if (Container && FISingleton<Holder>.Instance.Pickup(Container, null))
			{
				_waterUI.Hide();
				Container = null;
				
				Selecting.DisplayName = _originalDisplayName;
				
				return true;
			}
			
			return false;
		}

		private void Atmosphere_WeatherStarted(WeatherEvent weather)
		{
			// Only weather at 100 humidity collects rain. The delay and the repeat time are equal,
			// so the first serving arrives one full interval after the weather starts.
			if (Mathf.Approximately(weather.Humidity, 100))
			{
				InvokeRepeating("CollectRain", INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute,
					INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute);
			}
		}

		private void Atmosphere_WeatherStopped()
		{
			_collectingAudio.Stop();
			CancelInvoke("CollectRain");
		}
		
		void CollectRain()
		{
			// A full container, or an empty slot, makes the tick do nothing. Audio that has
			// started keeps playing until the weather stops.
			if (Container && Container.Servings < Container.OriginalServings)
			{
				if (!_collectingAudio.isPlaying)
				{
					_collectingAudio.Play();
				}
				
				Container.Servings++;
				
				// The clamp keeps Servings at or below OriginalServings.
				Container.Servings = Mathf.Min(Container.Servings, Container.OriginalServings);
				
				_waterUI.Refresh(Container.Servings);
			}
		}
		
		public override JObject Save()
		{
			JObject data = base.Save();
			
			if (Container)
			{
				// Only the reference id is stored, and Load looks the object up by that id.
				data.AddField("Container", Container.ReferenceId);
			}
			
			return data;
		}
		
		public override void Load(JObject data)
		{
			base.Load(data);
			
			JObject containerData = data.GetField("Container");
			if (containerData)
			{
				// The lookup runs in the loader's deferred phase, not while this object itself is
				// being loaded.
				LevelLoader.CurrentLoader.DeferredLoading.Add(delegate {
					string containerReferenceId = containerData.GetValue<string>();
					Container = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(containerReferenceId);
					if (Container)
					{
						Attach(Container);
						
						// Catch-up: rainDiff 2 gives floor(2 * 30 / 14) = 4 extra servings,
						// clamped to capacity. A zero or negative difference adds nothing.
						int rainDiff = Singleton<AtmosphereStorm>.Instance.Rain -
							Singleton<StrandedWorld>.Instance.CurrentZone.Rain;
						
						if (rainDiff > 0f)
						{
							int numIncrements = Mathf.FloorToInt(rainDiff * 30f / INCREMENT_INTERVAL_MINUTES);
							
							Container.Servings += numIncrements;
							
							Container.Servings = Mathf.Min(Container.Servings, Container.OriginalServings);
							
							_waterUI.Refresh(Container.Servings);
						}
					}
					else
					{
						Debug.LogError("Constructing_RAIN_COLLECTOR::Load:: Error finding container.");
					}
				});
			}
			
			// Called whether or not a container was saved; this pairs with Start skipping
			// Initialize during loading.
			Initialize();
		}
	}
}
