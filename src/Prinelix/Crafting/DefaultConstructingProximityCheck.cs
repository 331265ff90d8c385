using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// A piece may not be built within the distance of a piece of another structure. Pieces of the
    /// structure it snaps onto do not count.
    /// </summary>
    public class DefaultConstructingProximityCheck : IConstructingProximityCheck
    {
        public bool CheckProximity(Constructing constructing, Transform ghost, float distance)
        {
            Construction_STRUCTURE ownStructure = constructing.SnappedConnector ? constructing.SnappedConnector.Constructing.Structure : null;

            List<Constructing> nearby = PrinelixPhysics.GetComponentsInSphere<Constructing>(ghost.position, distance, 1 << Layers.CONSTRUCTIONS);
            for (int i = 0; i < nearby.Count; i++)
            {
                if (nearby[i] != constructing && (ownStructure == null || nearby[i].Structure != ownStructure))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
