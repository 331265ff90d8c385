/*
 * Hammer tool: picking it up raises a change to the building state, and putting it down raises a
 * change back to crafting.
 */
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_HAMMER : ConstructionObject
    {
        #region Unity Methods
        public override void Hold(bool holding)
        {
            base.Hold(holding);

            EventManager.RaiseEvent(holding ? new CraftingStateChanged(CrafterState.BUILDING) : new CraftingStateChanged(CrafterState.CRAFTING));
        }
        #endregion
    }   
}
