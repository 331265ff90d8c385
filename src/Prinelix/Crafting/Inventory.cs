/*
 * Holds picked-up objects in fifteen slots and groups items of the same crafting type into stacks,
 * whose limit comes from STACK_SIZES or defaults to 100. Push and Pop are reached through the
 * explicit IStorage interface. They move an object between the inventory container transform and a
 * world parent, keeping _storage and the per-slot lists in step. The selection is tracked as a
 * slot, and each change is reported to listeners through SelectionChanged. Slots are created in
 * Awake, so Load, Push and GetSlot need Awake to have run first.
 */
using Prinelix.Crafting.UI;
using Prinelix.Events;
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;

namespace Prinelix.Crafting
{
    public class Inventory : MonoBehaviour, IStorage<IPickupable>, ISaveable
    {
        const int INVENTORY_SLOTS = 15;
		const int DEFAULT_STACK_SIZE = 4;
		/// <summary>
		/// Per-type stack limits keyed by interactive type: a log fills a whole slot by itself,
		/// while arrows stack to 24.
		/// </summary>
		static readonly Dictionary<InteractiveObjectType, int> STACK_SIZES = new Dictionary<InteractiveObjectType, int>
		{
			{ InteractiveObjectType.CRAFTING_STICK_LOG, 1 },
			{ InteractiveObjectType.TOOLS_ARROW, 24 },
			{ InteractiveObjectType.TOOLS_SPEARGUN_ARROW, 24 },
		};

        [SerializeField] Transform _inventoryContainer;
        [SerializeField] AudioClip _storeAudioClip;
        [SerializeField] AudioClip _fullAudioClip;

        /// <summary>
        /// Holds exactly INVENTORY_SLOTS entries once Awake has run; SortSlots changes their order
        /// but not their count.
        /// </summary>
        List<InventorySlotData<IPickupable>> _slotData = new List<InventorySlotData<IPickupable>>(INVENTORY_SLOTS);
        /// <summary>
        /// Flat list of every stored object, kept in step with the per-slot lists so containment
        /// checks need one lookup.
        /// </summary>
        List<IPickupable> _storage = new List<IPickupable>();

		/// <summary>
		/// The slot the current selection came from; it may be null, and it may be empty after a
		/// Pop.
		/// </summary>
		InventorySlotData<IPickupable> _selectedSlot = null;

        public IList<InventorySlotData<IPickupable>> SlotData { get { return _slotData; } }
        public IList<IPickupable> Storage { get { return _storage; } }

        public event Action<IPickupable> SelectionChanged;

        protected virtual void OnSelectionChanged(IPickupable pickupable)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(pickupable);
            }
        }

        InventoryPresenter _presenter;
        IDynamicParentProvider _dynamicParenter;

        void Awake()
        {
            // Initialize storage slots.
            InitializeSlots();
        }

        void Start()
        {
            // Load inventory UI.
            _presenter = FindObjectOfType<InventoryPresenter>();
            // Expects an InventoryPresenter to exist in the scene and hands it this inventory.
            _presenter.Initialize(this);

            // May be null, in which case Pop gives released objects a null parent.
            _dynamicParenter = FindObjectOfType<StrandedWorld>();
        }

        void OnDestroy()
        {
            // Clears subscribers so none are called through this object after destruction.
            SelectionChanged = null;
        }

        #region IStorage

        /// <summary>
        /// Dry run of Push that makes the same duplicate and capacity checks, but tells GetSlot not
        /// to tag a free slot, so no slot state changes.
        /// </summary>
        bool IStorage<IPickupable>.CanPush(IPickupable pickupable)
        {
            // Check if the inventory already has the item.
            if (_storage.Contains(pickupable))
            {
                return false;
            }

            var slot = GetSlot(pickupable.CType, false);
            if (slot == null)
            {
                EventManager.RaiseEvent(new PlayAudioEvent(_fullAudioClip));

                return false;
            }

            return true;
        }

        bool IStorage<IPickupable>.Push(IPickupable pickupable)
        {
            // Check if the inventory already has the item.
			if (_storage.Contains(pickupable))
			{
				return false;
			}

            var slot = GetSlot(pickupable.CType);
            if(slot != null)
            {
				pickupable.Store();
                pickupable.transform.CheckForProjectilesInChildren();
				pickupable.transform.parent = null;
				pickupable.TransformParent = _inventoryContainer;
                pickupable.Parent();

                // The object enters both lists only after a slot was found, so when the inventory
                // is full the object stays untouched in the world.
                _storage.Add(pickupable);
                slot.Objects.Add(pickupable);

                EventManager.RaiseEvent(new PlayAudioEvent(_storeAudioClip));

                return true;
            }
            else
            {
                EventManager.RaiseEvent(new PlayAudioEvent(_fullAudioClip));

                return false;
            }
        }

		void IStorage<IPickupable>.Pop(IPickupable pickupable)
		{
			// Reverses Push: the object is handed back to the world parent before it is removed
			// from storage and from its slot.
			pickupable.Release();
			pickupable.transform.parent = null;
			pickupable.TransformParent = _dynamicParenter?.GetParent();
			pickupable.Parent();

			_storage.Remove(pickupable);

			var slot = FindSlot(pickupable);
			if (slot != null)
			{
				slot.Objects.Remove(pickupable);
				// An emptied slot loses its type tags so GetSlot can reassign it, and SortSlots
				// then moves the gap towards the end.
				if (slot.Objects.Count == 0)
				{
					slot.IType = InteractiveObjectType.NONE;
					slot.MType = MaterialType.NONE;

					SortSlots();
				}
			}
		}

		/// <summary>
		/// Removes nothing itself. It refreshes the selection to the first object in the selected
		/// slot, switching to the first slot that matches the given object's type when the current
		/// slot is null or empty. SelectionChanged then fires with that object, or with null when
		/// nothing matches.
		/// </summary>
		void IStorage<IPickupable>.PopNext(IPickupable pickupable)
		{
			// Validate if null or no more objects in slot.
			if(_selectedSlot == null || _selectedSlot.Objects.Count == 0)
			{
				// Find first slot with the matching type.
				var newSlot = FindSlot(pickupable.CType);
				if(newSlot != null)
				{
					_selectedSlot = newSlot;
				}
			}

			// Return first available item.
			IPickupable outObj = null;
			if(_selectedSlot?.Objects.Count > 0)
			{
				outObj = _selectedSlot.Objects[0];
			}


			OnSelectionChanged(outObj);
		}

		public void Select(IPickupable pickupable)
		{
			// Selects the first slot that holds this exact object, or null if none does; the event
			// still fires with the given object.
			_selectedSlot = _slotData.Find((slot) =>
			{
				return slot.Objects.Contains(pickupable);
			});

			OnSelectionChanged(pickupable);
		}

		public void Select(int index)
		{
			// Indices of INVENTORY_SLOTS or more are ignored, and no event is raised for them.
			if(index < INVENTORY_SLOTS)
			{
				_selectedSlot = _slotData[index];
				if(_selectedSlot.Objects?.Count > 0)
				{
					OnSelectionChanged(_selectedSlot.Objects[0]);
				}
				else
					OnSelectionChanged(null);
			}
		}

        public bool Has(IPickupable pickupable)
        {
            return _storage.Contains(pickupable);
        }

        public T Get<T>() where T : class, IPickupable
        {
            // Matches the exact runtime type, so an item whose type derives from T is not
            // returned.
            return _storage.Find((item) => item.GetType() == typeof(T))as T;
        }

        public T Get<T>(InteractiveObjectType type) where T : class, IPickupable
        {
            // Returns the first item of that interactive type regardless of material, or null when
            // there is none or the match is not a T.
            return _storage.Find((item) => item.CType.IType == type) as T;
        }

        #endregion
        void InitializeSlots()
        {
            // Slot initialization.
            for(int i = 0; i < INVENTORY_SLOTS; i++)
            {
                _slotData.Add(new InventorySlotData<IPickupable>());
            }
        }

        #region pickupable lookup
        /// <summary>
        /// Get a slot by Interactive Type and Material Type.
        /// Assigns a free slot if no partly filled slot matches.
        /// </summary>
        public InventorySlotData<IPickupable> GetSlot(InteractiveObjectType iType, MaterialType mType, bool assign = true)
        {
            //--- CHECK HALF-STACKED SLOTS FIRST
            for (int i = 0; i < _slotData.Count; i++)
            {
                // The first pass looks for a partly filled matching slot, reading its capacity
                // from the type of the slot's first object. With 24 arrows in slot 0, the next
                // arrow skips slot 0 and goes to the first empty slot.
                var slot = _slotData[i];
                if (slot.Objects.Count > 0)
                {
                    var type = slot.Objects[0].CType;
                    if (slot.Objects.Count < GetStackSize(type))
                    {
						if (CheckTypesMatch(type, iType, mType))
						{
							return slot;
						}
                    }
                }
            }

            //--- CHECK UNASSIGNED SLOTS
            for (int i = 0; i < _slotData.Count; i++)
            {
                // The second pass takes the first empty slot and tags it with the requested types
                // only when assign is true. Null means no empty slot is left and no partly filled
                // slot matches.
                var slot = _slotData[i];
                if(slot.Objects.Count == 0)
                {
                    if(assign)
                    {
                        slot.IType = iType;
                        slot.MType = mType;
                    }
                    return slot;
                }
            }

            return null;
        }

        /// <summary>
        /// Get a slot by CraftingType
        /// </summary>
        public InventorySlotData<IPickupable> GetSlot(CraftingType type, bool assign = true)
        {
            return GetSlot(type.IType, type.MType, assign);
        }

        /// <summary>
        /// Find a slot by Interactive Type and Material Type.
        /// </summary>
        public InventorySlotData<IPickupable> FindSlot(InteractiveObjectType iType, MaterialType mType)
        {
            for (int i = 0; i < _slotData.Count; i++)
            {
                var slot = _slotData[i];
                // Unlike GetSlot, this ignores capacity, and an empty slot never matches whatever
                // its IType and MType tags say.
                if (slot.Objects.Count > 0)
                {
                    var type = slot.Objects[0].CType;
                    if (CheckTypesMatch(type, iType, mType))
                    {
                        return slot;
                    }
                }
            }
            return null;
        }

        public InventorySlotData<IPickupable> FindSlot(CraftingType type)
        {
            return FindSlot(type.IType, type.MType);
        }

        public InventorySlotData<IPickupable> FindSlot(IPickupable pickupable)
        {
            // Check if the inventory already has the item.
            for (int i = 0; i < _slotData.Count; i++)
            {
                var slot = _slotData[i];
                // Matches by reference, not by type.
                if (slot.Objects.Contains(pickupable))
                {
                    return slot;
                }
            }

            return null;
        }
		#endregion

		public void SortSlots()
        {
            // Makes a single forward pass that swaps each empty slot with the one after it. One
            // gap bubbles to the end, so [empty, A, B] becomes [A, B, empty]. Two adjacent gaps
            // end differently: [empty, empty, A] becomes [empty, A, empty].
            for(int i = 0; i < INVENTORY_SLOTS; i++)
            {
                if(_slotData[i].Objects.Count == 0)
                {
                    // Can't shift last item.
                    if (i + 1 < INVENTORY_SLOTS)
                    {
                        var swap = _slotData[i];
                        _slotData[i] = _slotData[i + 1];
                        _slotData[i + 1] = swap;
                    }
                }
            }
        }

        int GetStackSize(CraftingType type)
		{
			int size;
			if (STACK_SIZES.TryGetValue(type.IType, out size))
			{
				return size;
			}

			// Types absent from STACK_SIZES stack up to 100.
			return 100;
		}

		/// <summary>
		/// Compares only the fields that are set: both when both are given, only the material when
		/// the interactive type is NONE, and otherwise only the interactive type, so a NONE
		/// material matches any material.
		/// </summary>
		bool CheckTypesMatch(CraftingType cType, InteractiveObjectType iType, MaterialType mType)
		{
			if (mType != MaterialType.NONE && iType != InteractiveObjectType.NONE)
			{
				return cType.IType == iType && cType.MType == mType;
			}
			else if (mType != MaterialType.NONE && iType == InteractiveObjectType.NONE)
			{
				return cType.MType == mType;
			}
			else
				return cType.IType == iType;
		}

		#region Saving & Loading
		public JObject Save()
		{
			JObject data = new JObject();

			// Slots holds one "[n]Slot" object per non-empty slot, each containing "[k]name"
			// entries. The index prefixes keep keys unique when names repeat, and childNum keeps
			// counting across all slots.
			JObject slotData = new JObject();
			int slotNum = 0;
			int childNum = 0;
			foreach (InventorySlotData<IPickupable> slot in _slotData)
			{
				if (slot.Objects.Count == 0)
					continue;

				JObject data_child = new JObject();
				foreach(IPickupable go in slot.Objects)
				{
					var dat = SavingUtilities.SavePrefabToJObject(go);
					// Objects that fail to serialize are logged and left out of the save.
					if(dat)
					{
						data_child.AddField($"[{childNum}]{go.gameObject.name}", dat);
						childNum++;
					}
					else
					{
						Debug.LogError(
$@"Inventory::Save:: Error saving an instantiated object.

Name: {go.gameObject.name}
Reference Id: {go.ReferenceId}");
					}
				}

				slotData.AddField($"[{slotNum}]Slot", data_child);
				slotNum++;
			}

			data.AddField("Slots", slotData);

			return data;
		}

		public void Load(JObject data)
		{
			JObject slotData = data.GetField("Slots");
			if (slotData != null && !slotData.IsNull())
			{
				int slotNum = 0;
				foreach (JObject slot in slotData.Children)
				{
					if (slot != null && !slot.IsNull())
					{
						foreach (JObject object_data in slot.Children)
						{
							// Each object is recreated and then pushed, so GetSlot and the
							// stacking rules choose its slot rather than the saved grouping. Each
							// push also plays the store sound.
							var obj = SavingUtilities.LoadPrefabFromJData(object_data);
							if(obj)
							{
								var pickupable = obj.GetComponent<BaseObject>() as IPickupable;
								((IStorage<IPickupable>)this).Push(pickupable);
							}
						}

						slotNum++;
					}
				}
			}
		}
		#endregion
	}
}
