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
        /// Where in a use animation its callback runs (the moment the item lands).
        /// </summary>
        private const float EVENT_DELAY = 0.5f;

        /// <summary>
        /// Plays the animation at the given speed (negative plays it backwards) and runs onEvent
        /// during it; the returned coroutine ends with the animation. Without a player character or
        /// a clip for the type, onEvent runs at once.
        /// </summary>
        public Coroutine Play(AnimationType type, Action onEvent, float speed = 1f)
        {
            Player_Character character = Singleton<Player_Character>.Instance;
            if (!character)
            {
                if (onEvent != null)
                    onEvent();
                return null;
            }

            return StartCoroutine(character.PlayUseAnimation(type, speed, EVENT_DELAY, onEvent));
        }

        /// <summary>
        /// The clip that plays for the type, or null when there is none.
        /// </summary>
        public AnimationClip GetAnimation(AnimationType type)
        {
            Player_Character character = Singleton<Player_Character>.Instance;
            if (type == AnimationType.None || !character || character._animatorOverrideController == null)
                return null;

            return character._animatorOverrideController[type.ToString()];
        }

        /// <summary>
        /// Puts the hands into the idle pose of the held item, or the empty-handed pose for null.
        /// </summary>
        public void Hold(IPickupable pickupable)
        {
            Player_Character character = Singleton<Player_Character>.Instance;
            if (character)
            {
                character.PlayIdleAnimation(pickupable.IsNullOrDestroyed() ? AnimationType.None : pickupable.Idle);
            }
        }

        public void PlayPickupAnimation()
        {
            Player_Character character = Singleton<Player_Character>.Instance;
            if (character)
            {
                character.PlayPickupAnimation();
            }
        }
    }
}
