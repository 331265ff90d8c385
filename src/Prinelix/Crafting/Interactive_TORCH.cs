/*
 * Torch item whose Use toggles the player's torch light. Putting it down switches the light off
 * and resets the flag, so the next Use turns it on.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interactive_TORCH : InteractiveObject
    {
        private bool _on;
        public override void Use()
        {
            _on = !_on;
            
            Singleton<PlayerTorch>.Instance.Toggle(_on);
        }

        public override void Hold(bool holding)
        {
            base.Hold(holding);

            if (!holding)
            {
                _on = false;
                Singleton<PlayerTorch>.Instance.Toggle(_on);
            }
        }
    }
}
