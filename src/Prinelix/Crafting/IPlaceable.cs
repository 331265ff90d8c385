/*
 * Placement contract: a flag, a distance, and Place and Placing calls that use a ghost transform
 * and a ray.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IPlaceable
    {
        bool CanPlace {get;set;}
        float PlacingDistance { get; }

        void Place();
        bool Placing(Transform ghost, Ray ray);
    }
}
