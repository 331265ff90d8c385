/*
 * Raises a global CraftingStateChanged event: FARMING while the hoe is held, CRAFTING once it is
 * released.
 */
using Prinelix.Events;

namespace Prinelix.Crafting {
    public class Constructable_HOE : ConstructionObject {
        public override void Hold(bool holding) {
            base.Hold(holding);

            EventManager.RaiseEvent(holding
                ? new CraftingStateChanged(CrafterState.FARMING)
                : new CraftingStateChanged(CrafterState.CRAFTING));
        }
    }
}
