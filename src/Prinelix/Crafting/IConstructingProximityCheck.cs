using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IConstructingProximityCheck
    {
        /// <summary>
        /// True when the ghost of the piece is too close to another structure to be built there.
        /// </summary>
        bool CheckProximity(Constructing constructing, Transform ghost, float distance);
    }
}
