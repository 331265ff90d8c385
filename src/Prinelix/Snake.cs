/*
 * Drives a snake through Idle, Explore, Hide, Chase, Flee and AttackStance states, switched by
 * assigning CurrentState, with each state having its own EnterState coroutine and Update methods.
 * The state methods set waypoints, the target speed and _canMove, and FixedUpdate converts these
 * into rigidbody velocity plus a sideways sway. _lastAttackTime counts the seconds since the last
 * bite and gates both attacking and the reaction to damage. A close player raises the head and
 * triggers a rattle; a bite follows within 2.5 units, then a half-second delay before the snake
 * flees.
 */
using UnityEngine;
using System.Collections;
using Prinelix.Utilities;

namespace Prinelix
{

	public class Snake : LandAnimal 
	{

		[SerializeField]
		Transform _head;

		const float _exploreRange = 20f;
		const float _distance_Attack = 2.5f;
		const float _distance_AttackStance = 4f;
		const float _distance_AvoidPlayer = 8f;
		const float _distance_FleePlayer = 5f;

		const float walkSpeed = 0.5f;
		const float fleeSpeed = 2.1f;

		// Member Variables
		bool _canMove = false;

		float _idleTime = 0f;
		float _idleTimeToWait = 0f;
		float _lastAttackTime = 0f;
		float _headRaise = 0f;
		float _headRaiseLerped = 0f;
		float _hidingTimer = 0f;

		float _attackCooldownSeconds = 5f;

		[SerializeField]
		AudioClip _clip_Attack;
		[SerializeField]
		AudioClip[] _clip_Rattle;
		
		
		#region Monobehaviours
		void Awake()
		{
			Setup();
			_rigidbody.mass = 1f;
		}
		void Start()
		{
		    CurrentState = LandAnimalState.Idle;
		}
		void FixedUpdate()
		{
		    // Smooth out speed transitions between states
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2.0f);

			// Steer agent towards waypoint
		    if (_canMove) 
		    {

				// Flattening the waypoint to the snake's own height keeps steering horizontal.
				_waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);
				CheckBounds();
				SteerAvoidance();

				MatchGroundNormal();

				// Normalize vector to force 1ms speed
				var directionToWaypoint = _waypointPosition - transform.position;
				var normalizedDirectionToWaypoint = directionToWaypoint.normalized;

				var dirCurrentToWaypoint = _waypointPosition - this.transform.position;
				dirCurrentToWaypoint.Normalize();

				// PingPong runs from 0 to 2, so subtracting 1 swings the factor between -1 and 1
				// along the right axis, scaled by 1.5 × deltaTime; e.g. speed 2.1 at time 2 gives
				// PingPong(2.1, 2) = 1.9, so the factor is 0.9.
				var temporaryWalkEffect = this.transform.right * (Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2f) - 1f) * 1.5f * Time.deltaTime;

				// The sway is added into the target velocity, so the path weaves from side to
				// side.
				var newVelocity = dirCurrentToWaypoint * _currentSpeed + temporaryWalkEffect;
				newVelocity.y = 0;
				var matchingVelocity = newVelocity;
				var velocityChange = matchingVelocity - _rigidbody.velocity;
				velocityChange.y = 0;
		        _rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
		    }
			_rigidbody.AddForce (Physics.gravity, ForceMode.Acceleration);

		    _controllerVelocity = CalculateTrueVelocity();

			// Counts up only until 6 seconds (the cooldown plus one), so the value stays bounded
			// while any check against the 5-second cooldown still passes.
			if (_lastAttackTime < _attackCooldownSeconds + 1f)
			{
				_lastAttackTime += Time.deltaTime;
			}

			if ((_animator != null) == true)
			{
				_animator.SetFloat ("Speed", _controllerVelocity);
				// The head-raise value eases toward its target by deltaTime × 3 per step before
				// driving AngerValue, so the head rises and drops smoothly.
				_headRaiseLerped = Mathf.Lerp(_headRaiseLerped, _headRaise, Time.deltaTime * 3f);
				_animator.SetFloat ("AngerValue", _headRaiseLerped);
			}
		}
		#endregion


		#region Idle State

		IEnumerator Idle_EnterState()
		{
			_canMove = false;

			_idleTime = 0f;
			// A whole number of seconds from 30 to 119, since the int overload of Random.Range
			// excludes its max.
			_idleTimeToWait = UnityEngine.Random.Range(30, 120);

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

			// From Idle, a player within 4 units sends the snake straight to AttackStance.
			if (distPlayer < _distance_AttackStance)
			{
				CurrentState = LandAnimalState.AttackStance;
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
		    if (distPlayer < _distance_AvoidPlayer) 
		    {
				// Inside 8 units the snake slows to 0.1 and keeps picking waypoints away from the
				// player; inside 5 it flees.
				_adjustedSpeed = walkSpeed * 0.2f;
		        if (CheckWaypointDist(0.75f)) 
		        {
		            NewAvoidWaypoint(4f, 0f);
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
					// Below 0.25 a new wander point, from 0.25 to 0.45 a hiding spot within 40 if
					// one is found, otherwise Idle; only the first two outcomes return before
					// CheckIfStuck.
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
				// Distance is measured on the ground plane only; within 0.75 the snake counts as
				// arrived and idles.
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
			// Hiding gives up after 30 seconds even if the spot was never reached.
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
		
		#region Chase State
		float _chaseTimer = 0f;

		/// <summary>
		/// In this class, Chase is entered only from TakeDamage, and it runs at flee speed.
		/// </summary>
		IEnumerator Chase_EnterState()
		{
			NewChaseWaypoint();
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0f;
			_chaseTimer = 0f;
			yield return null;
		}
		void Chase_Update()
		{
			_chaseTimer += Time.deltaTime;
			// The timer is compared with _exploreRange, so a chase lasts at most 20 seconds before
			// the snake returns to Explore.
			if (_chaseTimer > _exploreRange)
			{
				CurrentState = LandAnimalState.Explore;
				return;
			}
			MatchGroundNormal();
			if (CheckWaypointDist(0.75f))
			{
				NewChaseWaypoint();
			}

			var distPlayer = Vector3.Distance(_player.position, transform.position);
			// Within 2.5 units of the player, the snake stops chasing and takes its attack stance.
			if (distPlayer < _distance_Attack)
			{
				CurrentState = LandAnimalState.AttackStance;
			}

			CheckIfStuck();
		}
		#endregion

		#region Flee State
		/// <summary>
		/// This is set to zero only when the timeout branch in Flee_Update fires, so time from a
		/// flee that ended in AttackStance carries into the next flee.
		/// </summary>
		float fleeTime = 0f;

		IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(4f, 0f);
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0f;
			yield return null;
		}
		void Flee_Update()
		{
			MatchGroundNormal();
			if (CheckWaypointDist (0.75f)) 
			{
				NewAvoidWaypoint(4f, 0f);
			}

			var distPlayer = Vector3.Distance(_player.position, transform.position);

			fleeTime += Time.deltaTime;
			// Flee ends after 10 seconds if the player is beyond 20 units, or after 30 seconds
			// regardless; e.g. at 12 seconds with the player 15 units away, the snake keeps
			// fleeing.
			if ((fleeTime > 10f && distPlayer > _exploreRange) || fleeTime > 30f)
			{
				fleeTime = 0f;
				if (CollectHidingSpot(40f))
				{
					CurrentState = LandAnimalState.Hide;
				}
				else
				{
					CurrentState = LandAnimalState.Explore;
				}
			}
			else
			{
				// While fleeing, a player within 4 units turns the snake back to AttackStance, but
				// only once more than 5 seconds have passed since the last bite.
				if (distPlayer < _distance_AttackStance)
				{
					if (_lastAttackTime > _attackCooldownSeconds && distPlayer < _distance_AttackStance) 
					{
						CurrentState = LandAnimalState.AttackStance;
					}
				}
			}
			
			CheckIfStuck();
		}
		#endregion

		#region AttackStance State
		IEnumerator AttackStance_EnterState()
		{
			_canMove = false;
			_headRaise = 1f;

			// Setting the counter to exactly the cooldown means the next FixedUpdate pushes it
			// past 5, so a bite is allowed almost at once.
			_lastAttackTime = _attackCooldownSeconds;
			// Plays one random rattle; the exclusive max of int Random.Range covers every index,
			// and the array must hold at least one clip.
			_audioSource.PlayOneShot(_clip_Rattle[UnityEngine.Random.Range(0, _clip_Rattle.Length)]);
			MatchGroundNormal();
			yield return null;
		}
		void AttackStance_Update()
		{
			var distPlayer = Vector3.Distance(_player.position, transform.position);
			// Beyond 20 units the snake goes back to exploring, but the checks below still run in
			// this update.
			if (distPlayer > _exploreRange)
			{
				CurrentState = LandAnimalState.Explore;
			}

			if (distPlayer < _distance_Attack)
			{
				if (_lastAttackTime > _attackCooldownSeconds)
				{
					// The counter is zeroed before biting, so no second bite can happen for 5
					// seconds; the coroutine then switches to Flee.
					_lastAttackTime = 0f;
					Attack_Bite();
					StartCoroutine(AttackFleeDelay());
					return;
				}
			}

			// The head stays raised between 3 and 8 units, and lowers when the player is closer
			// than 3 or farther than 8.
			if (distPlayer < _distance_AvoidPlayer && distPlayer > 3f)
			{
				_headRaise = 1f;
			}
			else
			{
				_headRaise = 0f;
			}
		}

		IEnumerator AttackFleeDelay()
		{
			// Flee starts 0.5 seconds after the bite; until then the snake stays put, because
			// _canMove is false in the stance.
			yield return new WaitForSeconds(0.5f);
			CurrentState = LandAnimalState.Flee;
		}

		IEnumerator AttackStance_ExitState()
		{
			_headRaise = 0f;
			yield return null;
		}
		#endregion

		#region Attack Actions
		void Attack_Bite()
		{
			// Both LookAt and LookRotation turn the snake to face the player, using the full
			// direction including height.
			transform.LookAt(_player.transform.position);
			transform.rotation = Quaternion.LookRotation(_player.position - transform.position);
			_audioSource.PlayOneShot(_clip_Attack);
			_animator.Play("Attack");
			// The 75 damage applies only if the player is within 3 units of the head transform,
			// not of the body.
			if ((_player.position - _head.position).magnitude < 3f)
			{
				Singleton<PlayerStatistics>.Instance.ApplyDamage(75f, "Snake");
			}
		}
		#endregion

		public void Kill()
		{
			// Freeing all constraints lets the body tumble while Die cross-fades over 0.2 seconds;
			// BravaNia.Destroy is called straight after.
			_rigidbody.mass = 1f;
			_rigidbody.constraints = RigidbodyConstraints.None;
			_animator.CrossFade ("Die", 0.2f);

			BravaNia.Destroy<Snake>(this);
		}

		public void TakeDamage()
		{
			var distPlayer = Vector3.Distance(_player.position, transform.position);
			// Damage provokes a Chase only when a bite is ready and the player is within 8 units;
			// otherwise the snake flees.
			if (_lastAttackTime > _attackCooldownSeconds && distPlayer < _distance_AvoidPlayer)
			{
				CurrentState = LandAnimalState.Chase;
			}
			else
			{
				CurrentState = LandAnimalState.Flee;
			}
		}
	}

}
