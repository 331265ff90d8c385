/*
 * Turns the UseItem and DragObject keys into actions on whatever the Holder currently holds.
 * CheckInput applies busy and freeze gates plus the item's own checks, then starts a coroutine
 * that takes input control, plays clips through Animater and calls the item's use methods. The
 * primary sequence repeats while UseItem is held. The secondary sequence zooms the field of view
 * in, charges, fires and reloads while DragObject is held, then zooms out. Initialize must run
 * before CheckInput, and FreezeUsingEvent switches polling off and on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Handles basic input specifically for crafting.
	/// </summary>
	public class User : MonoBehaviour, IInputHandler
	{
		/// <summary>
		/// Cleared by FreezeUsingEvent(true); VehicleMovement.Operate raises that event while
		/// driving.
		/// </summary>
		private bool _poll = true;
		
		private IInputController _controller;
		
		private Raycaster _raycaster;
		
		private Holder _holder;
		
		private Animater _animater;

		private IAimAssist _aimAssist;
		
		private IUseable _useable;
		
		/// <summary> The speed at which the aim zoom-in plays. </summary>
		[SerializeField]
		private float _zoomSpeed = 2;
		
		/// <summary> How many degrees the field of view narrows when zoomed in. </summary>
		private const float ZoomedIn = 20f;
		
		/// <summary> Whether or not Useable.cs is currently busy. </summary>
		private bool _isBusy;

		void Start()
		{
			_animater = FindObjectOfType<Animater>();
			_aimAssist = FindObjectOfType<MouseLook>();

			EventManager.AddListener<FreezeUsingEvent>(EventManager_FreezeUsing);
		}
		
		public void Initialize(IInputController controller, Raycaster raycaster, Holder holder)
		{
			_controller = controller;
			_raycaster = raycaster;
			_holder = holder;
		}
		
		void OnDestroy()
		{
			EventManager.RemoveListener<FreezeUsingEvent>(EventManager_FreezeUsing);
		}
		
		void EventManager_FreezeUsing (FreezeUsingEvent e)
		{
			_poll = !e.Freeze;
		}
		
		public void CheckInput()
		{
			// _isBusy is set by both sequences, so no new action can start during one.
			if (_isBusy || !_poll) { return; }
			
			if (CInput.GetKeyDown("UseItem"))
			{
				_useable = _holder.CurrentObject as IUseable;
				
				if (_useable.IsNullOrDestroyed()) { return; }
				
				if (!_useable.CanUse) { return; }
				
				if (!_useable.ValidatePrimary(_raycaster.CurrentObject)) { return; }
				
				// Bitmask test: any flag shared by the player's current constraints and the item's
				// constraints blocks the action.
				if ((Singleton<PlayerMovement>.Instance.UsingContraints & _useable.UsingConstraints) != 0) { return; }
				
				DoPrimaryAction(_useable);
			}
			else if (CInput.GetKeyDown("DragObject") || CInput.GetKey("DragObject"))
			{
				IChargeable chargeable = _holder.CurrentObject as IChargeable;
				
				if (chargeable.IsNullOrDestroyed()) { return; }
				
				if (!chargeable.CanUseSecondary) { return; }
				
				if (!chargeable.ValidateSecondary(_raycaster.CurrentObject)) { return; }
				
				if ((Singleton<PlayerMovement>.Instance.UsingContraints & chargeable.UsingConstraints) != 0) { return; }
				
				DoSecondaryAction(chargeable);
			}
		}

		void DoPrimaryAction(IUseable useable)
		{
			// Stops every coroutine this component started, including zoom coroutines, before the
			// new sequence begins.
			StopAllCoroutines();
			StartCoroutine(PrimaryAction_Sequence(useable));
		}

		void DoSecondaryAction(IChargeable chargeable)
		{
			StopAllCoroutines();
			StartCoroutine(SecondaryAction_Sequence(chargeable));
		}
		
		IEnumerator PrimaryAction_Sequence(IUseable useable)
		{
			_controller.TakeControl(this);
			_isBusy = true;
			
			bool stop = false;
			//Loop until we can't use it anymore, AKA it is deleted.
			while (!stop && !useable.IsNullOrDestroyed())
			{
				yield return Use(useable, _raycaster.CurrentObject);
				if (!CInput.GetKey("UseItem") || useable.SingleUse || _holder.CurrentObject.IsNullOrDestroyed())
				{
					_useable = null;
					stop = true;
				}
			}
			
			_isBusy = false;
			_controller.ReleaseControl();
			_raycaster.Reset();
		}
		
		Coroutine Use(IUseable useable, IBase obj)
		{
			IEnumerator routineToStart = 
				(useable.CanUseOnObjects && !obj.IsNullOrDestroyed()) ? UseOnObject_Sequence(useable, obj) : Use_Sequence(useable);
			
			return StartCoroutine( routineToStart );
		}
		
		IEnumerator Use_Sequence(IUseable useable)
		{
			yield return _animater.Play(useable.Primary, useable.Use, 1);
		}
		
		IEnumerator UseOnObject_Sequence(IUseable useable, IBase obj)
		{
			yield return _animater.Play(useable.PrimaryOnObject, () => useable.UseOnObject(obj), 1);
		}
		
		IEnumerator SecondaryAction_Sequence(IChargeable chargeable)
		{
			_controller.TakeControl(this);
			_isBusy = true;
			
			bool stop = false;
			bool used = false;
			bool zoom = true;
			bool charged = false;
			bool canReload = true;
			bool reloading = false;
			
			EventManager.RaiseEvent(new PlayAudioEvent(chargeable.SecondaryChargeClip));
			
			while (CInput.GetKey("DragObject") && !stop)
			{
				// An uncharged state replays the idle pose. Only the first pass zooms in; later
				// recharges after a shot play the pose at _zoomSpeed.
				if (!charged)
				{
					chargeable.PreSecondary();
					used = false;
					
					if (zoom)
					{
						yield return ZoomIn(chargeable.SecondaryIdle);
						zoom = false;
					}
					else
					{
						yield return _animater.Play(chargeable.SecondaryIdle, null, _zoomSpeed);
					}
					
					charged = true;
				}
				
				_aimAssist.DoAimAssist();
				
				if (CInput.GetKeyDown("UseItem"))
				{
					// The fire and the optional reload are wrapped between NoNull(true) and
					// NoNull(false).
					Singleton<Player_Character>.Instance.NoNull(true);
					EventManager.RaiseEvent(new PlayAudioEvent(chargeable.SecondaryUseClip));
					yield return _animater.Play(chargeable.Secondary, chargeable.UseSecondary, 1);
					chargeable.PostSecondary();
					
					used = true;
					charged = false;
					
					// A reload happens only if the item is still held and ValidateSecondary(null)
					// passes. Otherwise canReload is false and the loop ends below.
					canReload = _holder.CurrentObject == chargeable && chargeable.ValidateSecondary(null);
					if (canReload)
					{
						// Idle starts without waiting, and then the reload clip is awaited.
						_animater.Play(chargeable.Idle, null, 1);
						yield return _animater.Play(chargeable.ReloadAnimation, chargeable.Reload, 1);
					}
					
					reloading = canReload;
					
					Singleton<Player_Character>.Instance.NoNull(false);
				}
				
				if (CInput.GetKeyUp("DragObject") || !canReload)
				{
					stop = true;
				}
				
				yield return null;
			}
			
			// Runs PostSecondary for the last PreSecondary when the loop ends without a shot after
			// that recharge.
			if (!used)
			{
				chargeable.PostSecondary();
			}
			
			// If the item is gone or a reload just played, only the field of view is restored.
			// Otherwise the idle clip also plays backward at triple speed.
			if (_holder.CurrentObject != chargeable)
			{
				yield return ZoomOut_Cust(chargeable.SecondaryIdle);
			}
			else
			{
				if (reloading)
				{
					yield return ZoomOut_Cust(chargeable.SecondaryIdle);
				}
				else
				{
					yield return ZoomOut(chargeable.SecondaryIdle);
				}
				_animater.Play(chargeable.Idle, null, 1);
			}
			
			_aimAssist.ResetAimAssist();
			_isBusy = false;
			_controller.ReleaseControl();
		}
		
		Coroutine ZoomIn(AnimationType type)
		{
			AnimationClip animation = _animater.GetAnimation(type);
			if (animation != null)
			{
				// The field-of-view change takes clip length divided by zoom speed: a 1 s clip at
				// speed 2 narrows it over 0.5 s, the same time as playback.
				StartCoroutine(ZoomIn_Sequence(animation.length / _zoomSpeed));
				return _animater.Play(type, null, _zoomSpeed);
			}
			return null;
		}
		
		Coroutine ZoomOut_Cust(AnimationType type)
		{
			AnimationClip animation = _animater.GetAnimation(type);
			if (animation != null)
			{
				// Triple speed: a 1 s clip at _zoomSpeed 2 restores the field of view over about
				// 0.17 s. Only this coroutine is returned for waiting.
				return StartCoroutine(ZoomOut_Sequence(animation.length / (_zoomSpeed * 3)));
			}
			return null;
		}
		
		Coroutine ZoomOut(AnimationType type)
		{
			AnimationClip animation = _animater.GetAnimation(type);
			if (animation != null)
			{
				StartCoroutine(ZoomOut_Sequence(animation.length / (_zoomSpeed * 3)));
				// The negative speed plays the idle clip backward.
				return _animater.Play(type, null, -_zoomSpeed * 3);
			}
			return null;
		}
		
		IEnumerator ZoomIn_Sequence(float duration)
		{
			// Degrees per second. With a DefaultFOV of 60, the field of view falls to 40 and Max
			// stops it there.
			float rate = ZoomedIn / duration;
			float targetFov = Cameras.DefaultFOV - ZoomedIn;
			float timer = 0;
			while (timer < duration)
			{
				timer += Time.deltaTime;
				float fov = Mathf.Max(targetFov, Cameras.Main.fieldOfView - rate * Time.deltaTime);
				
				Singleton<Cameras>.Instance.SetFieldOfView(fov);
				yield return null;
			}
		}
		
		IEnumerator ZoomOut_Sequence(float duration)
		{
			float rate = ZoomedIn / duration;
			float targetFov = Cameras.DefaultFOV;
			float timer = 0;
			while (timer < duration)
			{
				timer += Time.deltaTime;
				float fov = Mathf.Min(targetFov, Cameras.Main.fieldOfView + rate * Time.deltaTime);
				Singleton<Cameras>.Instance.SetFieldOfView(fov);
				yield return null;
			}
			// Resets after the loop to clear any remaining difference from the default.
			Singleton<Cameras>.Instance.ResetFieldOfView();
		}
	}
}
