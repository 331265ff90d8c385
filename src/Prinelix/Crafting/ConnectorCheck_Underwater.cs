/*
 * Unless AllowedUnderwater is set, the placement must sit strictly above the Ceto ocean's wave
 * height at its x and z; otherwise it defers to the base check, which passes.
 */
using Ceto;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_Underwater : ConnectorCheck
    {
        [SerializeField]
        private bool AllowedUnderwater;

        public override bool Check(Placement placement, Connector connector)
        {
            if (!AllowedUnderwater)
            {
                float y = Ceto.Ocean.Instance.QueryWaves(placement.Position.x, placement.Position.z);
                return placement.Position.y > y;
            }

            return base.Check(placement, connector);
        }
    }
}
