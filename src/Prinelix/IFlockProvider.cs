/*
 * Supplies a list of FlockData through a single GetFlocks call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Prinelix
{
    public interface IFlockProvider
    {
        IList<FlockData> GetFlocks();
    }
}
