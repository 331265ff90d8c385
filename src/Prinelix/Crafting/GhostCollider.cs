using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// A collider shape under the Ghost, used instead of the mesh-bounds box for pieces whose
    /// ColliderType matches Type.
    /// </summary>
    public class GhostCollider : MonoBehaviour
    {
        /// <summary>
        /// NONE means the piece uses the Ghost's own box collider.
        /// </summary>
        public enum ColliderType
        {
            NONE,
            WALL_HALF
        }

        [SerializeField] private ColliderType _type;

        public ColliderType Type { get { return _type; } }
    }
}
