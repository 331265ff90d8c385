/*
 * Placeable crafting object supplying a ghost mesh, a renderer and a collider type, plus a
 * proximity check against a ghost transform.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface ICraftable : IBase, IPlaceable
    {
        GhostCollider.ColliderType ColliderType { get; }
        Mesh GhostMesh { get; }
        Renderer GhostRenderer { get; }

        bool CheckProximity(Transform ghost);
    }
}
