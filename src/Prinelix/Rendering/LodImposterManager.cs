using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// Scene-wide imposter settings: the layer that imposter geometry is rendered on.
    /// </summary>
    public class LodImposterManager : Singleton<LodImposterManager>
    {
        public int imposterLayer;
    }
}
