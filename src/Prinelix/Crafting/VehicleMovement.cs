/*
 * Moves a vehicle's rigidbody from player input while the player operates it. Operate toggles
 * driving based on whether PlayerMovement already has a vehicle. It freezes or unfreezes menus and
 * item use, plays child animations forward or backward, starts or stops audio, toggles player–raft
 * collisions and raises Operated. While driving, Update reads input and exits if the vehicle is
 * upside down. FixedUpdate's Move applies force in bursts shaped by _powerCurve, adds rudder
 * torque, and pins the player to OperatingPosition. The owner must set VehicleRigidbody before
 * driving.
 */
using Prinelix;
using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
	public delegate void BoolEventHandler(bool value);
	
	public class VehicleMovement : MonoBehaviour
	{
		public event BoolEventHandler Operated;
		
		protected virtual void OnOperated(bool value)
		{
			// If any listeners
			if (Operated != null)
			{
				// Notify all listeners
				Operated(value);
			}
		}
		
		/// <summary>
		/// CAMERA_DIRECTION pushes along the flattened camera forward. RUDDER_DIRECTION pushes
		/// along the vehicle forward deflected by steering, and also adds turning torque.
		/// </summary>
		private enum SteeringMode
		{
			CAMERA_DIRECTION,
			RUDDER_DIRECTION
		}

		[SerializeField]
		private SteeringMode _steeringMode;

		[SerializeField]
		private Transform _handle;

		public Transform Handle { get { return _handle; } }

		[SerializeField]
		private Transform _operatingPosition;

		public Transform OperatingPosition { get { return _operatingPosition; } }

		[SerializeField]
		private Transform _rudder;

		[SerializeField]
		private float _engineForce = 2f;

		[SerializeField]
		private float _rudderDeflection = 1f;

		[SerializeField]
		private AnimationCurve _powerCurve;

		[SerializeField]
		private AnimationClip _idleClip;

		[SerializeField]
		private AnimationClip _useClip;

		[SerializeField]
		private VehicleAudio _vehicleAudio;

		/// <summary>
		/// Seconds each throttle burst lasts, and the span over which _powerCurve is sampled from 0
		/// to 1.
		/// </summary>
		private float _powerCurveDuration = 2;

		private bool _vehicleMode = false;

		/// <summary>
		/// Degrees of thrust deflection per unit of steering, so full steering bends thrust by 0.5
		/// degrees.
		/// </summary>
		private float _propellerTurningAngle = 0.5f;

		private float _rpmPitch;

		/// <summary>
		/// True during a burst; _start holds the burst's start time.
		/// </summary>
		private bool _row;

		private float _start;

		private float _throttle;

		private float _steering;

		public Rigidbody VehicleRigidbody { get; set; }

		public bool Operate()
		{
			// Reads PlayerMovement.Vehicle, which callers set after Operate returns. An idle
			// player starts driving and gets true; the next call, with Vehicle set, stops driving
			// and returns false.
			if (Singleton<PlayerMovement>.Instance.Vehicle == null)
			{
				_vehicleMode = true;
				EventManager.RaiseEvent(new FreezeUsingEvent(true));
				EventManager.RaiseEvent(new FreezeWatchMenuEvent(true));
				EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
				EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));

				Animation componentInChildren = GetComponentInChildren<Animation>();
				if (componentInChildren)
				{
					foreach (AnimationState current in componentInChildren)
					{
						current.speed = 1;
					}
					componentInChildren.Play();
				}

				if (_vehicleAudio != null)
				{
					_vehicleAudio.StartVehicle();
				}

				// Collisions between the player and raft layers are ignored while driving, and
				// restored in the other branch.
				Physics.IgnoreLayerCollision(Layers.PLAYER, Layers.CONSTRUCTIONS_RAFTS, true);

				Singleton<Player_Character>.Instance.HideCurrentItem();
				if (_idleClip != null)
				{
					Singleton<Player_Character>.Instance.PlayIdleAnimation(_idleClip.name);
				}

				OnOperated(true);
				return true;
			}
			else
			{
				_vehicleMode = false;
				EventManager.RaiseEvent(new FreezeUsingEvent(false));
				EventManager.RaiseEvent(new FreezeWatchMenuEvent(false));
				EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
				EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));

				Animation componentInChildren2 = GetComponentInChildren<Animation>();
				if (componentInChildren2)
				{
					foreach (AnimationState animationState in componentInChildren2)
					{
						animationState.speed = -1;
					}
					componentInChildren2.Play();
				}

				if (_vehicleAudio != null)
				{
					_vehicleAudio.StopVehicle();
				}

				Physics.IgnoreLayerCollision(Layers.PLAYER, Layers.CONSTRUCTIONS_RAFTS, false);

				Singleton<Player_Character>.Instance.ShowCurrentItem();
				
				OnOperated(false);
				return false;
			}
		}

		private void Update()
		{
			if (_vehicleMode)
			{
				_throttle = CInput.GetAxis("Vertical");
				_steering = CInput.GetAxis("Horizontal");
				
				if (_vehicleAudio != null)
				{
					_vehicleAudio.RunVehicle(_throttle);
				}
				
				// A positive dot of up with down means the vehicle has tipped past 90 degrees.
				// Operate takes the stop branch because Vehicle is still set, and Vehicle is
				// cleared afterward.
				if (Vector3.Dot(transform.up, Vector3.down) > 0)
				{
					Operate();
					Singleton<PlayerMovement>.Instance.Vehicle = null;
				}
			}
		}

		private void FixedUpdate()
		{
			if (_vehicleMode) { Move(); }
		}
		
		public virtual void Move()
		{
			// Initialize to vehicle's forward
			Vector3 forward = transform.forward;
			
			// If steered by the camera, use Camera's forward
			if (_steeringMode == SteeringMode.CAMERA_DIRECTION)
			{
				forward = Cameras.Main.transform.forward;
				forward.y = 0;
				forward.Normalize();
			}
			
			float directionRad = _steering * _propellerTurningAngle * Mathf.Deg2Rad;
			if (_steeringMode == SteeringMode.RUDDER_DIRECTION)
			{
				// Rudder angle: steering 1 gives about -30 degrees and -1 gives about +30.
				float deflectionDeg = (-60f * _steering / 2f + directionRad) % 360;
				_rudder.localEulerAngles = new Vector3(0, deflectionDeg, 0);
			}
			
			// The first step with nonzero throttle starts a burst and plays the use clip. Later
			// steps sample the curve, for example Evaluate(0.5) one second in. After the burst,
			// continued throttle starts a new burst.
			if (!Mathf.Approximately(_throttle, 0))
			{
				if (!_row)
				{
					if (_useClip != null)
					{
						Singleton<Player_Character>.Instance.PlayAnimation(_useClip.name);
					}
					_start = Time.time;
					_row = true;
				}
				
				if (_row)
				{
					float normDuration = (Time.time - _start) / _powerCurveDuration;
					float powerModifier = _powerCurve.Evaluate(normDuration);
					if (_steeringMode == SteeringMode.CAMERA_DIRECTION)
					{
						VehicleRigidbody.AddForce(forward * _engineForce * _throttle * powerModifier);
					}
					else if (_steeringMode == SteeringMode.RUDDER_DIRECTION)
					{
						// Rotates forward toward the vehicle's negative right by directionRad.
						Vector3 newForward = forward * Mathf.Cos(directionRad) - 
							VehicleRigidbody.transform.right * Mathf.Sin(directionRad);
						VehicleRigidbody.AddForce(newForward * _engineForce * _throttle * powerModifier);
					}
					if (Time.time > _start + _powerCurveDuration)
					{
						_row = false;
					}
				}
			}
			
			if (_steeringMode == SteeringMode.RUDDER_DIRECTION)
			{
				// Torque scales with forward speed, so a stationary vehicle does not turn and
				// reversing flips the turn direction.
				float localVelocity = Vector3.Dot(VehicleRigidbody.velocity, transform.forward);
				VehicleRigidbody.AddTorque(transform.up * localVelocity * _rudderDeflection * _steering);
			}
			
			PlayerMovement player = Singleton<PlayerMovement>.Instance;
			// The player is moved to OperatingPosition every physics step while driving.
			player.transform.position = OperatingPosition.position;
		}
	}
}
