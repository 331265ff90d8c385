/*
 * Maps the number keys 1 to 9 onto the first nine inventory slots and compacts the slot list
 * before each selection. A FreezeUsingEvent with Freeze set switches polling off, and one without
 * it switches polling back on. The Inventory is looked up in Start, so CheckInput relies on Start
 * having run.
 */
using Prinelix.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class InventoryHotkeys : MonoBehaviour, IInputHandler
    {
        [Serializable]
        class HotKey
        {
            [SerializeField] KeyCode _keycode;
            public KeyCode KeyCode
            {
                get { return _keycode; }
            }

            public HotKey(KeyCode key)
            {
                _keycode = key;
            }
        }

        bool _poll = true;

        List<HotKey> _hotkeys = new List<HotKey>()
        {
            new HotKey(KeyCode.Alpha1),
			new HotKey(KeyCode.Alpha2),
			new HotKey(KeyCode.Alpha3),
			new HotKey(KeyCode.Alpha4),
			new HotKey(KeyCode.Alpha5),
			new HotKey(KeyCode.Alpha6),
			new HotKey(KeyCode.Alpha7),
			new HotKey(KeyCode.Alpha8),
			new HotKey(KeyCode.Alpha9),
		};

		Inventory _inventory;

        void Start()
        {
            _inventory = FindObjectOfType<Inventory>();

			EventManager.AddListener<FreezeUsingEvent>(EventManager_FreezeUsing);
        }

        private void OnDestroy()
        {
			EventManager.RemoveListener<FreezeUsingEvent>(EventManager_FreezeUsing);
		}

		private void EventManager_FreezeUsing(FreezeUsingEvent e)
		{
			_poll = !e.Freeze;
		}

		public void CheckInput()
        {
            if (_poll == false)
                return;

            for (int i = 0; i < _hotkeys.Count; i++)
            {
                // Only the first pressed key in list order is handled each call, and list index i
                // selects slot i, so Alpha1 picks slot 0.
                if (Input.GetKeyDown(_hotkeys[i].KeyCode))
				{
					// Sorting first means the index refers to the compacted slot order.
					_inventory.SortSlots();
					_inventory.Select(i);
                    return;
                }
            }
        }
    }
}
