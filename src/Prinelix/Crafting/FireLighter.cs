/*
 * Lets the player light an unlit campfire with a hand drill through a key-mashing minigame. On
 * setup it subscribes to the Interacter's request for actions. When the raycast target is an unlit
 * campfire and the held tool is the hand drill, it offers its serialized action. DoFireLighting
 * runs a MEC coroutine that takes input control and freezes menus, movement and camera. The
 * coroutine loops on UseItem presses until the fire lights or the player cancels, then undoes the
 * freezes, releases control and resets the raycaster.
 */
using System;
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;
using MovementEffects;
using UnityEngine;


namespace Prinelix.Crafting
{
    public class FireLighter : MonoBehaviour , IInputHandler
    {
        /// <summary>
        /// Number of UseItem presses needed to light the fire, counted only while no gap between
        /// presses exceeds one second.
        /// </summary>
        private const int ATTEMPTS_REQUIRED = 8;

        [SerializeField]
        private AudioClip _rubbingAudioClip;
        
        [SerializeField]
        private AudioClip _failedAudioClip;
        
        [SerializeField]
        private GameAction _action;

        private IInputController _controller;
        private Raycaster _raycaster;
        private Interacter _interacter;
        private Holder _holder;

        /// <summary>
        /// Campfire found by the last action query; the coroutine lights it and clears it when
        /// done.
        /// </summary>
        private Construction_CAMPFIRE _fire;
        
        public void Initialize(IInputController controller, Raycaster raycaster, Interacter interacter, Holder holder)
        {
            _controller = controller;
            _raycaster = raycaster;
            _holder = holder;
            
            _interacter = interacter;
            // Interacter raises this event on entering a raycast target, before adding its own
            // action, so an action added here lands ahead of it in the list.
            _interacter.GetInteractionActions += Interacter_GetInteractionActions;
        }

        private void OnDestroy()
        {
            _interacter.GetInteractionActions -= Interacter_GetInteractionActions;
        }
        
        private void Interacter_GetInteractionActions(IBase obj)
        {
            // The `as` cast yields null for any object that is not a campfire, and the check below
            // screens that out.
            _fire = _raycaster.CurrentObject.gameObject.GetComponent<BaseObject>() as Construction_CAMPFIRE;
            
            if(!_fire.IsNullOrDestroyed() && !_fire.IsBurning)
            {
                // With empty hands the null-conditional gives null, which never equals the hand
                // drill type, so no action is offered.
                var tool = _holder.CurrentObject?.CType.IType;
                if (tool == InteractiveObjectType.TOOLS_HAND_DRILL)
                {
                    _interacter.InteractionActions.Add(_action);
                }
            }
        }

        public void CheckInput()
        {
        }

        public void DoFireLighting(IBase obj)
        {
            // Runs on MEC's Timing scheduler, not Unity's StartCoroutine, so `yield return 0f`
            // waits one frame.
            Timing.RunCoroutine(FireLighting_Sequence());
        }

        private IEnumerator<float> FireLighting_Sequence()
        {
            _controller.TakeControl(this);
            
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));
            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            Cursor.visible = false;
            
            EventManager.RaiseEvent(new ClearUIEvent());
            
            var time = 0f;
            var attempts = 0;

            var drill = _holder.Proxies.GetProxy(InteractiveObjectType.TOOLS_HAND_DRILL);
            drill.SetActive(true);
            
            Player_Character.Instance.HideCurrentItem();
            Player_Character.Instance.PlayIdleAnimation("FIRE_IDLE");
            
            NotificationSystem.Instance.KillCurrentNotification();
            NotificationSystem.Instance.NewNotification(
                $"Press {$"[{Options.InputSettings.KEYS_USE}]".FormatColor("FFE400")} repeatedly to start a fire.", 7f);

            var inputIsCanceled = false;
            
            while (!inputIsCanceled)
            {
                // Time only accrues at the top of each loop frame, not while awaiting the
                // animation below, so the gap counts loop frames between presses.
                time += Time.deltaTime;

                if (CInput.GetKeyDown("UseItem"))
                {
                    UnityEngine.Random.seed = DateTime.Now.Millisecond;

                    // Example: presses 0.8 s apart keep counting up to 8, but a pause of 1.2 s
                    // resets the count, so that press counts as 1.
                    if (time > 1f)
                    {
                        attempts = 0;
                    }

                    attempts++;    
                    time = 0f;
                    
                    var anim = drill.GetComponent<Animation>();
                    anim["Kindle_Light"].speed = 2f;
                    anim.Play(); 
                        
                    EventManager.RaiseEvent(new PlayAudioEvent(_rubbingAudioClip));
                    yield return Player_Character.Instance.PlayAnimationAsync("FIRE_PRIMARY");
                    
                    // The check runs after the primary animation, so the fire lights once the
                    // eighth stroke finishes.
                    if (attempts >= ATTEMPTS_REQUIRED)
                    {
                        _fire.Light();
                        inputIsCanceled = true;
                    }

                    anim = null;

                    yield return 0f;
                }

                // Escape or Space ends the loop without lighting, and the cleanup below still
                // runs.
                if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) ||
                    UnityEngine.Input.GetKeyDown(KeyCode.Space))
                {
                    inputIsCanceled = true;
                }

                yield return 0f;
            }
            
            // Cleanup mirrors the setup: it hides the drill proxy, lifts each freeze, restores the
            // held item and hands input back.
            drill.SetActive(false);

            _fire = null;

            EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
            EventManager.RaiseEvent(new FreezeMovementEvent(false));
            EventManager.RaiseEvent(new FreezeCameraEvent(false));
            
            Player_Character.Instance.ShowCurrentItem();
            
            _controller.ReleaseControl();
            
            _raycaster.Reset();
        }
    }
}
