/*
 * Formats one prompt per Actioner action as required input, key, the description in colour FFE400,
 * then the target's name, which is empty when there is no target.
 */
using Prinelix.Crafting;
using Prinelix.Utilities.UGUI;

namespace Prinelix
{
    public class TestHud
    {
        private Actioner _actioner;
        
        private void Show()
        {
            IPickupable pickupable = null;
            foreach (ActionerAction action in _actioner.Actions)
            {
                string s = string.Format("{0} {1} to {2} {3}", action.ActionRequired, action.Key, action.ActionDescription.FormatColor("FFE400"), pickupable?.GetDisplayName());
            }
        }
    }
}
