/*
 * Flock provider whose flocks are a list set in the inspector; GetFlocks hands back that same list
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public class SimpleFlockProvider : FlockProvider
    {
        [SerializeField]
        private List<FlockData> _flocks;
        public override IList<FlockData> GetFlocks()
        {
            return _flocks;
        }
    }
}
