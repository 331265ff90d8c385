/*
 * For a FLOOR target, this requires a Construction_FOUNDATION within 0.6 units of the point three
 * units below it; a null target fails, and other types pass.
 */
using System;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_FoundationBelow : ConnectorCheck
    {
        public override bool Check(Placement placement, Connector connector)
        {
            if (!connector) return false;

            if (connector.Type == ConnectorType.FLOOR)
                return PrinelixPhysics.CheckComponentInSphere<Construction_FOUNDATION>(connector.transform.position + (Vector3.down * 3f), 0.6f, 1 << Layers.CONSTRUCTIONS);

            return true;
        }
    }
}
