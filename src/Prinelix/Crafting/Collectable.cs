/*
 * Plain data item with a display name and description exposed through getters; Store returns false
 * and Release does nothing.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Collectable : ICollectable, IDisplayableStorable
	{
        string _displayName;
        string _description;

        public string GetDescription()
        {
			return _description;
		}

        public string GetDisplayName()
		{
            return _displayName;
        }

		public void Release()
		{
		}

		public bool Store()
		{
			return false;
		}

	}
}
