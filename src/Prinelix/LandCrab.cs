/*
 * Drives a land crab through Explore, Idle, Hide, Flee and Dying states, switched by assigning
 * CurrentState, with each state having its own EnterState coroutine and Update methods. The state
 * methods only choose waypoints, the target speed and _canMove; FixedUpdate turns these into
 * rigidbody motion and a walk or idle animation every physics step. The player's distance decides
 * most transitions: within 5 units the crab veers away, and within 3.5 it flees. After a chosen
 * waypoint is reached, a random roll picks between wandering, hiding and idling.
 */
using UnityEngine;
using System.Collections;
using Prinelix.Utilities;

namespace Prinelix
{
	public class LandCrab : LandAnimal 
	{
		[SerializeField]
		public Animation anim;

		const float _exploreRange = 5f;
		const float _distance_AvoidPlayer = 5f;
		const float _distance_FleePlayer = 3.5f;

		const float walkSpeed = 0.35f;
		const float avoidSpeed = 0.6f;
		const float fleeSpeed = 1.1f;

		public bool _canMove = false;

		float _idleTime = 0f;
		float _idleTimeToWait = 0f;
		float _hidingTimer = 0f;

		#region Monobehaviours
		void Awake()
		{
			Setup();
			if (anim)
			{
				anim.wrapMode = WrapMode.Loop;
				// Every clip loops except Death, which plays a single time.
				anim["Death"].wrapMode = WrapMode.Once;
			}
		}
		void Start()
		{
			CurrentState = LandAnimalState.Explore;
		}
		void FixedUpdate()
		{
			// While a level is loading, the whole step is skipped, including gravity and
			// animation.
			if (LevelLoader.IsLoading) return;

			// Smooth out speed transitions between states
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2.0f);

			// Steer agent towards waypoint
			if (_canMove)
			{

				// Flattening the waypoint to the crab's own height keeps the steering direction
				// horizontal.
				_waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);
				CheckBounds();
				SteerAvoidance();

				MatchGroundNormal();

				// Normalize vector to force 1ms speed
				var directionToWaypoint = _waypointPosition - transform.position;
				var normalizedDirectionToWaypoint = directionToWaypoint.normalized;

				var dirCurrentToWaypoint = _waypointPosition - this.transform.position;
				dirCurrentToWaypoint.Normalize();

				var temporaryWalkEffect = this.transform.right * (Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2f) - 1f) * 1.5f * Time.deltaTime;

				// The change is the gap between the target horizontal velocity and the current
				// one; ForceMode.VelocityChange applies it at once regardless of mass, so
				// horizontal speed matches _currentSpeed while y is left to gravity.
				var newVelocity = dirCurrentToWaypoint * _currentSpeed;
				newVelocity.y = 0;
				var matchingVelocity = newVelocity;
				var velocityChange = matchingVelocity - _rigidbody.velocity;
				velocityChange.y = 0;
				_rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
			}
			// Gravity is applied by hand on every step, whether the crab is moving or not.
			_rigidbody.AddForce(Physics.gravity, ForceMode.Acceleration);

			_controllerVelocity = CalculateTrueVelocity();

			if ((anim != null) == true)
			{
				// Below 0.2 the crab idles; above that, walk playback scales with speed, e.g. a
				// velocity of 0.3 gives 5 × 0.3 = 1.5.
				if (_controllerVelocity >= 0.2f)
				{
					anim["Walk"].speed = 5f * _controllerVelocity;
					anim.CrossFade("Walk");
				}
				else
				{
					anim.CrossFade("Idle");
				}
			}
		}
		#endregion

		#region Idle State

		IEnumerator Idle_EnterState()
		{
			_canMove = false;

			_idleTime = 0f;
			// The int overload of Random.Range excludes its max, so the wait is a whole number of
			// seconds from 5 to 24.
			_idleTimeToWait = UnityEngine.Random.Range(5, 25);

			yield return null;
		}
		void Idle_Update()
		{
			MatchGroundNormal();

			_idleTime += Time.deltaTime;

			if (_idleTime > _idleTimeToWait)
			{
				CurrentState = LandAnimalState.Explore;
			}

			var distPlayer = Vector3.Distance(_player.position, transform.position);

			// A nearby player sends the crab to Explore rather than straight to Flee; Explore then
			// veers away or flees depending on the distance.
			if (distPlayer < _distance_AvoidPlayer)
			{
				CurrentState = LandAnimalState.Explore;
			}
		}
		#endregion

		#region Explore State
		IEnumerator Explore_EnterState()
		{
			NewExploreWaypoint(_exploreRange);
			_canMove = true;
			_adjustedSpeed = walkSpeed;
			_stuckWaypointTime = 0f;
			yield return null;
		}
		void Explore_Update()
		{
			_adjustedSpeed = walkSpeed;

			MatchGroundNormal();

			// Player entered my area, adjust course heading AWAY from player
			float distPlayer = Vector3.Distance(_player.position, transform.position);
			// Inside 5 units the speed rises to 0.6 and each reached waypoint is replaced by one
			// leading away; inside 3.5 the crab switches to Flee.
			if (distPlayer < _distance_AvoidPlayer)
			{
				_adjustedSpeed = avoidSpeed;
				if (CheckWaypointDist(0.75f))
				{
					NewAvoidWaypoint(2f, 1f);
				}
				if (distPlayer < _distance_FleePlayer)
				{
					CurrentState = LandAnimalState.Flee;
					return;
				}
			}
			else
			{
				// Player is not close enough, get a new waypoint in explore behavior
				if (CheckWaypointDist(0.75f))
				{
					// Wander aimlessly and hide under solid rock, or fleeing player.
					var randomWP = UnityEngine.Random.value;
					// One roll decides: below 0.25 a new wander point, from 0.25 to 0.45 a hiding
					// spot within 40 if one is found, otherwise Idle; only the first two outcomes
					// return before CheckIfStuck.
					if (randomWP < 0.25f)
					{
						NewExploreWaypoint(_exploreRange);
						return;
					}
					else
					{
						if (randomWP < 0.45f)
						{
							if (CollectHidingSpot(40f))
							{
								CurrentState = LandAnimalState.Hide;
								return;
							}
						}
						CurrentState = LandAnimalState.Idle;
					}
				}
			}
			CheckIfStuck();
		}
		#endregion

		#region Hide State

		IEnumerator Hide_EnterState()
		{
			NewHideWaypoint();
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0f;
			_hidingTimer = 0f;
			yield return null;
		}
		void Hide_Update()
		{
			MatchGroundNormal();

			if (_hidingspot)
			{
				// Distance is measured on the ground plane only, so height differences between the
				// crab and the spot are ignored; within 0.75 the crab counts as arrived.
				var d = (new Vector2(_hidingspot.transform.position.x, _hidingspot.transform.position.z) - new Vector2(this.transform.position.x, this.transform.position.z)).magnitude;
				if (d < 0.75f)
				{
					CurrentState = LandAnimalState.Idle;
				}
				else
				{
					if (CheckWaypointDist(0.75f))
					{
						NewHideWaypoint();
					}
				}
			}
			else
			{
				CurrentState = LandAnimalState.Explore;
			}

			_hidingTimer += Time.deltaTime;
			// Hiding gives up after 30 seconds even if the spot was never reached; this can
			// replace an Idle set earlier in the same update.
			if (_hidingTimer > 30f)
			{
				CurrentState = LandAnimalState.Explore;
			}

			CheckIfStuck();
		}

		IEnumerator Hide_ExitState()
		{
			// Releases the spot by clearing its occupant and its Occupied flag, then drops the
			// reference.
			if (_hidingspot)
			{
				_hidingspot.HideChild = null;
				_hidingspot.Occupied = false;
				_hidingspot = null;
			}
			yield return null;
		}
		#endregion

		#region Flee State
		IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(2f, 1f);
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0f;
			yield return null;
		}
		void Flee_Update()
		{
			MatchGroundNormal();
			if (CheckWaypointDist(0.75f))
			{
				NewAvoidWaypoint(2f, 1f);
			}

			var distPlayer = Vector3.Distance(_player.position, transform.position);
			// Once the player is beyond 5 units, the crab hides if a spot within 40 is found and
			// otherwise resumes exploring.
			if (distPlayer > _distance_AvoidPlayer)
			{

				if (CollectHidingSpot(40f))
				{
					CurrentState = LandAnimalState.Hide;
				}
				else
				{
					CurrentState = LandAnimalState.Explore;
				}
			}

			CheckIfStuck();
		}
		#endregion

		public void Kill()
		{
			// Gravity, unit mass and no constraints let the body tumble freely; the state becomes
			// Dying before BravaNia.Destroy is called.
			_rigidbody.useGravity = true;
			_rigidbody.mass = 1f;
			_rigidbody.constraints = RigidbodyConstraints.None;
			CurrentState = LandAnimalState.Dying;
			if (anim) anim.CrossFade("Death");
			BravaNia.Destroy<LandCrab>(this);
		}

		public void TakeDamage()
		{
			// Only plays the death animation; the state and movement are left unchanged.
			if (anim) anim.CrossFade("Death");
		}
	}
}
