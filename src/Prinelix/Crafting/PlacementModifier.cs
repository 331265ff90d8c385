/*
 * The base placement modifier returns the placement unchanged, and subclasses override Modify.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier : MonoBehaviour
    {
        public virtual Placement Modify(Placement placement)
        {
            return placement;
        }
    }
}
