/*
 * Door-like object that tracks its first opening and exposes a LootContainer.
 */
namespace Prinelix.Crafting
{
    public interface IContainer : IDoor
    {
        bool FirstOpen { get; set; }
        LootContainer ObjectSpawner { get; }
    }
}
