/*
 * Exposes a mesh filter and renderer so callers can swap the mesh and material that are shown.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

public class BaseObjectProxy : MonoBehaviour
{
    public MeshFilter MeshFilter;
    public MeshRenderer MeshRenderer;
}
