/*
 * Base placement rule for connectors; subclasses override Check, and this default accepts every
 * placement.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck : MonoBehaviour
    {
        public virtual bool Check(Placement placement, Connector connector)
        {
            return true;
        }
    }
}
