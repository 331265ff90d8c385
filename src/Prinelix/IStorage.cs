/*
 * Generic storage contract: a list, Push with a CanPush pre-check, Pop and PopNext, a membership
 * test, typed Get lookups limited to IPickupable classes, and a SelectionChanged event that
 * carries a stored item.
 */
using System;
using System.Collections.Generic;
using Prinelix.Crafting;

namespace Prinelix
{
    public interface IStorage<TStoredType>
    {
        IList<TStoredType> Storage { get; }

        bool CanPush(TStoredType obj);
        bool Push(TStoredType obj);
        void Pop(TStoredType obj);
        void PopNext(TStoredType obj);
        bool Has(TStoredType obj);
        T Get<T>() where T : class, IPickupable;
        T Get<T>(InteractiveObjectType type) where T : class, IPickupable;

        event Action<TStoredType> SelectionChanged;
    }
}
