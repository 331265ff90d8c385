/*
 * Generic factory building a Unity component of type T from a prefab GameObject.
 */
namespace Prinelix.Crafting
{
    public interface IComponentFactory<T> where T : UnityEngine.Component
    {
        T Create(UnityEngine.GameObject prefab);
    }
}
