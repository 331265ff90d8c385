using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// Base of the land creatures (crab, snake): their components, the player, the waypoint they
	/// walk to and the steering helpers their states call. The subclasses drive the body towards
	/// _waypointPosition in FixedUpdate.
	/// </summary>
	public abstract class LandAnimal : StateMachine<LandAnimal>
	{
		const float STUCK_SPEED = 0.05f;
		const float STUCK_SECONDS = 3f;
		const float STUCK_RANGE = 3f;
		const float AVOID_DISTANCE = 1f;
		const float GROUND_PROBE = 2f;

		/// <summary>
		/// Waypoints are kept within this distance of where the animal first moved.
		/// </summary>
		[SerializeField]
		protected float _homeRadius = 30f;
		[SerializeField]
		protected LayerMask _groundLayermask = 1 << Layers.TERRAIN;
		[SerializeField]
		protected LayerMask _obstacleLayermask = (1 << Layers.TERRAIN_OBJECTS_DETAILS) | (1 << Layers.CONSTRUCTIONS);

		protected Rigidbody _rigidbody;
		protected Transform _player;
		protected Animator _animator;
		protected AudioSource _audioSource;
		protected HidingSpot _hidingspot;

		protected Vector3 _waypointPosition;
		protected float _currentSpeed;
		protected float _adjustedSpeed;
		protected float _controllerVelocity;
		protected float _stuckWaypointTime;

		Vector3 _homePosition;
		bool _homeSet;
		Vector3 _lastPosition;

		protected void Setup()
		{
			_rigidbody = GetComponent<Rigidbody>();
			_animator = GetComponentInChildren<Animator>();
			_audioSource = GetComponent<AudioSource>();

			var player = GameObject.FindGameObjectWithTag("Player");
			if (player) _player = player.transform;

			// The states steer and add gravity by hand; Kill hands the body back to physics.
			_rigidbody.useGravity = false;
			_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

			_waypointPosition = _lastPosition = transform.position;
		}

		/// <summary>
		/// Tilts the body onto the ground below, facing the waypoint while walking.
		/// </summary>
		protected void MatchGroundNormal()
		{
			RaycastHit hit;
			if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, GROUND_PROBE, _groundLayermask)) return;

			var heading = _controllerVelocity > STUCK_SPEED ? _waypointPosition - transform.position : transform.forward;
			heading -= hit.normal * Vector3.Dot(heading, hit.normal);
			if (heading.sqrMagnitude < 0.0001f) return;

			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(heading, hit.normal), Time.deltaTime * 5f);
		}

		/// <summary>
		/// True once the waypoint is closer than distance on the ground plane.
		/// </summary>
		protected bool CheckWaypointDist(float distance)
		{
			var offset = _waypointPosition - transform.position;
			offset.y = 0f;
			return offset.magnitude < distance;
		}

		/// <summary>
		/// An animal that has barely moved for a few seconds picks a new waypoint close by.
		/// </summary>
		protected void CheckIfStuck()
		{
			if (_controllerVelocity < STUCK_SPEED)
				_stuckWaypointTime += Time.deltaTime;
			else
				_stuckWaypointTime = 0f;

			if (_stuckWaypointTime > STUCK_SECONDS)
			{
				_stuckWaypointTime = 0f;
				NewExploreWaypoint(STUCK_RANGE);
			}
		}

		/// <summary>
		/// Claims the nearest free hiding spot within radius; false if there is none.
		/// </summary>
		protected bool CollectHidingSpot(float radius)
		{
			HidingSpot nearest = null;
			var nearestDistance = radius * radius;
			foreach (var spot in FindObjectsOfType<HidingSpot>())
			{
				if (spot.Occupied) continue;
				var distance = (spot.transform.position - transform.position).sqrMagnitude;
				if (distance < nearestDistance)
				{
					nearest = spot;
					nearestDistance = distance;
				}
			}

			if (!nearest) return false;

			nearest.Occupied = true;
			nearest.HideChild = this;
			_hidingspot = nearest;
			return true;
		}

		protected void NewExploreWaypoint(float range)
		{
			var offset = UnityEngine.Random.insideUnitCircle * range;
			_waypointPosition = transform.position + new Vector3(offset.x, 0f, offset.y);
		}

		protected void NewHideWaypoint()
		{
			if (_hidingspot) _waypointPosition = _hidingspot.transform.position;
		}

		protected void NewChaseWaypoint()
		{
			_waypointPosition = _player.position;
		}

		/// <summary>
		/// A waypoint distance away from the player, its direction scattered by up to spread.
		/// </summary>
		protected void NewAvoidWaypoint(float distance, float spread)
		{
			var away = transform.position - _player.position;
			away.y = 0f;
			if (away.sqrMagnitude < 0.0001f) away = -transform.forward;

			var scatter = UnityEngine.Random.insideUnitCircle * spread;
			var direction = away.normalized + new Vector3(scatter.x, 0f, scatter.y);
			_waypointPosition = transform.position + direction.normalized * distance;
		}

		/// <summary>
		/// An obstacle just ahead on the way to the waypoint turns the waypoint aside, to the side
		/// the obstacle's surface faces.
		/// </summary>
		protected void SteerAvoidance()
		{
			var direction = _waypointPosition - transform.position;
			direction.y = 0f;
			if (direction.sqrMagnitude < 0.0001f) return;

			RaycastHit hit;
			if (Physics.Raycast(transform.position + Vector3.up * 0.2f, direction.normalized, out hit, AVOID_DISTANCE, _obstacleLayermask)
				&& !hit.collider.transform.IsChildOf(transform))
			{
				var side = Vector3.Cross(Vector3.up, direction).normalized;
				if (Vector3.Dot(hit.normal, side) < 0f) side = -side;
				_waypointPosition = transform.position + side * direction.magnitude;
			}
		}

		/// <summary>
		/// Ground speed actually covered since the last call, whatever the rigidbody reports.
		/// </summary>
		protected float CalculateTrueVelocity()
		{
			var moved = transform.position - _lastPosition;
			moved.y = 0f;
			_lastPosition = transform.position;
			return Time.deltaTime > 0f ? moved.magnitude / Time.deltaTime : 0f;
		}

		/// <summary>
		/// Pulls the waypoint back inside the home radius.
		/// </summary>
		protected void CheckBounds()
		{
			if (!_homeSet)
			{
				_homePosition = transform.position;
				_homeSet = true;
			}

			var offset = _waypointPosition - _homePosition;
			offset.y = 0f;
			if (offset.magnitude > _homeRadius)
			{
				offset = offset.normalized * _homeRadius;
				_waypointPosition = new Vector3(_homePosition.x + offset.x, _waypointPosition.y, _homePosition.z + offset.z);
			}
		}
	}
}
