/*
 * Groups stored objects under one interactive type and material, with both defaulting to NONE.
 */
using System.Collections.Generic;

namespace Prinelix.Crafting
{
    public class InventorySlotData<T>
    {
        public InteractiveObjectType IType = InteractiveObjectType.NONE;
        public MaterialType MType = MaterialType.NONE;
        public List<T> Objects = new List<T>();
    }
}
