/*
 * Base object with a Rigidbody and calls that turn physics on or off.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IPhysical : IBase
    {
        Rigidbody rigidbody { get; }

        void EnablePhysics();
        void DisablePhysics();
    }
}
