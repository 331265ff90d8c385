using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Base of the camera effects seen while the camera is under water.
    /// </summary>
    public abstract class UnderwaterEffectBase : MonoBehaviour
    {
    }
}
