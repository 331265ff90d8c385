/*
 * Storage for ICollectable objects that keeps the IStorage and ISaveable shape but takes nothing
 * in. CanPush and Push always return false, Pop and PopNext do nothing, and both Get methods
 * return default values. Save returns null and Load ignores its data. Has checks the _storage
 * list, which is exposed as is through Storage alongside SlotData.
 */
using Prinelix.Serialization.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Pouch : MonoBehaviour, IStorage<ICollectable>, ISaveable
    {
        const int DEFAULT_STACK_SIZE = 20;

        List<InventorySlotData<ICollectable>> _slotData = new List<InventorySlotData<ICollectable>>();
        List<ICollectable> _storage = new List<ICollectable>();

        public IList<InventorySlotData<ICollectable>> SlotData
        {
            get { return _slotData; }
        }

        public IList<ICollectable> Storage
        {
            get { return _storage; }
        }

        public event Action<ICollectable> SelectionChanged;

        public bool CanPush(ICollectable obj)
        {
            // Always refuses, so callers that check CanPush first never reach Push.
            return false;
        }

        public bool Has(ICollectable obj)
        {
            return _storage.Contains(obj);
        }

        public void Pop(ICollectable obj)
        {
        }

        public void PopNext(ICollectable obj)
        {
        }

        public bool Push(ICollectable obj)
        {
            return false;
        }

        T IStorage<ICollectable>.Get<T>()
        {
            return default(T);
        }

        ICollectable IStorage<ICollectable>.Get<ICollectable>(InteractiveObjectType type)
        {
            return default(ICollectable);
        }

        #region Save/Load
        public JObject Save()
        {
            return null;
        }

        public void Load(JObject data)
        {
        }

        #endregion
    }
}
