/*
 * Declares a delegate type that takes a single InventorySlotView argument.
 */
namespace Prinelix.Crafting.UI
{
    public delegate void InventorySlotEventHandler(InventorySlotView slot);
}
