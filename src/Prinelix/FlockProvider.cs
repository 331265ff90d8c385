/*
 * Base behaviour for anything that can hand out a list of flock data.
 */
using System.Collections.Generic;
using FullInspector;

namespace Prinelix
{
    public abstract class FlockProvider : BaseBehavior, IFlockProvider
    {
        public abstract IList<FlockData> GetFlocks();
    }
}
