/*
 * A buildable vehicle piece snaps to a connector, and while it is being placed it turns with the
 * aim ray in 90-degree steps. The player toggles driving through the required VehicleMovement
 * component. The parent's Rigidbody becomes the vehicle body on Place and, after deferred loading,
 * on Load.
 */
using Prinelix;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(VehicleMovement))]
	public class Constructing_VEHICLE : Constructing, IVehicle, IInteractable
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private VehicleMovement _vehicle;
		
		public VehicleMovement Vehicle { get { return _vehicle; } }
		
		[SerializeField]
		private bool _canInteract;
		
		public bool CanInteract { get { return _canInteract; } set { _canInteract = value; } }
		
		[SerializeField]
		private string _actionDescription;
		
		public string ActionDescription { get { return _actionDescription; } }
		
		public bool Interact()
		{
			// Returns true whenever the toggle is allowed, even when Operate returns false because
			// driving just stopped. The result of Operate only decides whether the player's
			// vehicle is set or cleared.
			if (Singleton<PlayerMovement>.Instance.Vehicle == null || Singleton<PlayerMovement>.Instance.Vehicle.Equals(this))
			{
				// Find out if operation succesful
				bool success = Vehicle.Operate();
				// If succesful, save what vehicle player is controlling; otherwise make none the selected
				Singleton<PlayerMovement>.Instance.Vehicle = (success ? this : null);
				return true;
			}
			return false;
		}

		public bool InteractWithObject(IBase obj)
		{
			return Interact();
		}

		[SerializeField]
		private Collider _wallCollider;

		public override bool Placing (Transform ghost, Ray ray)
		{
			bool result = base.Placing(ghost, ray);
			
			if (result)
			{
				// Faces the ghost along the flattened ray. It then parents the ghost to the
				// snapped connector for a moment so the yaw is rounded in the connector's frame: a
				// local yaw of 130 becomes 90, and 140 becomes 180.
				Vector3 forward = ray.direction;
				forward.y = 0;
				forward.Normalize();
				ghost.forward = forward;
				ghost.parent = SnappedConnector.transform;
				Vector3 localRotation = ghost.localRotation.eulerAngles;
				localRotation.y = Mathf.Round(localRotation.y / 90f) * 90f;
				ghost.localRotation = Quaternion.Euler(localRotation);
				ghost.parent = null;
			}
			
			return result;
		}
		
		public override void Place ()
		{
			// The wall collider is enabled only around base.Place and base.Destroy, and is turned
			// off again after placing.
			if (_wallCollider) { _wallCollider.enabled = true; }
			
			base.Place ();
			
			if (_wallCollider) { _wallCollider.enabled = false; }
			
			Vehicle.VehicleRigidbody = transform.parent.GetComponent<Rigidbody>();
		}
		
		public override void Destroy ()
		{
			if (_wallCollider) { _wallCollider.enabled = true; }
			
			base.Destroy ();
		}
		
		/// <summary>
		/// Returns the placement unchanged and does not call the base check.
		/// </summary>
		protected override Placement CheckPlacement (Placement placement)
		{	
			return placement;
		}
		
		public override void Load (JObject data)
		{
			base.Load(data);
			
			// Assigns the parent's Rigidbody in the deferred phase, matching what Place does.
			LevelLoader.CurrentLoader.DeferredLoading.Add(delegate {
				Vehicle.VehicleRigidbody = transform.parent.GetComponent<Rigidbody>();
			});
		}
	}
}
