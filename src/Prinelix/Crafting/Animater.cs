using System;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Plays the held item's animations on the player character (Player_Character) for the
    /// interaction handlers.
    /// </summary>
    public class Animater : MonoBehaviour
    {
        /// <summary>
        /// The delay PlayUseAnimation waits before it runs the callback.
        /// </summary>
        private const float EVENT_DELAY = 0.5f;

        /// <summary>
        /// Plays the animation at the given speed (negative plays it backwards) and runs onEvent
        /// during it; the returned coroutine ends with the animation. Without a clip for the type,
        /// onEvent runs at once.
        /// </summary>
        public Coroutine Play(AnimationType type, Action onEvent, float speed = 1f)
        {
            return StartCoroutine(Singleton<Player_Character>.Instance.PlayUseAnimation(type, speed, EVENT_DELAY, onEvent));
        }

        /// <summary>
        /// The clip that plays for the type, or null when there is none.
        /// </summary>
        public AnimationClip GetAnimation(AnimationType type)
        {
            return Singleton<Player_Character>.Instance._animatorOverrideController[type.ToString()];
        }

        /// <summary>
        /// Puts the hands into the idle pose of the held item, or the empty-handed pose for null.
        /// </summary>
        public void Hold(IPickupable pickupable)
        {
            Singleton<Player_Character>.Instance.PlayIdleAnimation(pickupable.IsNullOrDestroyed() ? AnimationType.None : pickupable.Idle);
        }

        public void PlayPickupAnimation()
        {
            Singleton<Player_Character>.Instance.PlayPickupAnimation();
        }
    }
}
