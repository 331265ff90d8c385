using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// This handler is typically used for collision events
    /// </summary>
    public delegate void RaycasterEventHandler(Crafting.IBase obj);

    /// <summary>
    /// Defines a generic Game Object Handler 
    /// for Message Passing just pass it the GO
    /// </summary>
    /// <param name="go">The sender</param>
    public delegate void GameObjectEventHandler(GameObject go);

    /// <summary>
    /// Defines a generic Food Base Handler (pass the food)
    /// </summary>
    public delegate void FoodEventHandler(InteractiveObject_FOOD food);

    /// <summary>
    /// This handler is just a generic empty handler
    /// </summary>
    public delegate void EmptyEventHandler();

    /// <summary>
    /// For dispatched events to do with Zone Objects
    /// </summary>
    public delegate void ZoneEventHandler(Zone zone);

    /// <summary>
    /// For dispatched events to do with Weather Objects
    /// </summary>
    public delegate void WeatherEventHandler(WeatherEvent weather);
}
