/*
 * A pickable life raft acts as a vehicle itself: its own rigidbody is driven by VehicleMovement.
 * While the raft is operated, the paddle proxy replaces the held item. Interact uses the same
 * toggle rule as the constructed vehicle but returns whether the player is now driving.
 */
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(VehicleMovement))]
	public class InteractiveObject_LIFERAFT : InteractiveObject, IVehicle
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private VehicleMovement _vehicle;
		
		public VehicleMovement Vehicle { get { return _vehicle; } }
		
		private GameObject _proxy;
		
		protected override void Awake ()
		{
			base.Awake();
			
			// Unlike the constructed vehicle, the raft drives its own rigidbody rather than a
			// parent's.
			Vehicle.VehicleRigidbody = rigidbody;
		}
		
		protected override void Start()
		{
			base.Start ();
			
			// If no paddle proxy is found, ShowPaddle does nothing.
			_proxy = FISingleton<Holder>.Instance.Proxies.GetProxy(InteractiveObjectType.TOOLS_PADDLE);
			
			_vehicle.Operated += Vehicle_Operated;
		}

		void OnDestroy()
		{
			_vehicle.Operated -= Vehicle_Operated;
		}
		
		void Vehicle_Operated(bool value)
		{
			ShowPaddle(value);
		}

		public override bool Interact()
		{
			bool success = false;
			// Returns false both when another vehicle blocks the toggle and when this call stops
			// driving.
			if (Singleton<PlayerMovement>.Instance.Vehicle == null || Singleton<PlayerMovement>.Instance.Vehicle.Equals(this))
			{
				// Find out if operation succesful
				success = Vehicle.Operate();
				// If succesful, save what vehicle player is controlling; otherwise make none the selected
				Singleton<PlayerMovement>.Instance.Vehicle = (success ? this : null);
			}
			return success;
		}
		
		private void ShowPaddle(bool show)
		{
			if(_proxy != null)
			{
				// Checking activeSelf stops a repeated event from hiding or showing the held item
				// twice.
				if(show && !_proxy.activeSelf)
				{
					FISingleton<Holder>.Instance.HideCurrent();
					_proxy.SetActive(true);
				}
				else if(!show && _proxy.activeSelf)
				{
					FISingleton<Holder>.Instance.ShowCurrent();
					_proxy.SetActive(false);
				}
			}
		}
		
		public override void Load (JObject data)
		{
			base.Load(data);
			
			// Loaded rafts are made interactable regardless of the saved value.
			CanInteract = true; //We will allow this to be interacted with
		}
	}
}
