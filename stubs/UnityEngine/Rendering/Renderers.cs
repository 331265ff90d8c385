// Stand-in for UnityEngine's renderers, meshes, lights and render helpers (engine is absent): values kept, mesh data real, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool _instanced;
        [NonSerialized] private MaterialPropertyBlock _block;

        public bool castShadows { set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                _instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
        }

        // First access gives this renderer its own copies of the shared materials, as Unity does.
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                    {
                        if (m_Materials[i] == null) continue;
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    }
                    _instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (_block != null) dest.CopyFrom(_block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            if (properties != null) _block.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class TrailRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [NonSerialized] private bool _instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; _instanced = false; } }

        // First access gives this filter its own copy of the shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (!_instanced)
                {
                    m_Mesh = m_Mesh ? m_Mesh.Copy() : new Mesh();
                    _instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; _instanced = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// There is no setter, so this is always 0 in this stub, unlike Unity, where the sub-mesh
        /// to combine can be chosen.
        /// </summary>
        public int subMeshIndex { get; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        // All sub-meshes' triangles; setting replaces them with one sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in _subMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                // Indices are not checked against the vertex count or for a length that is a
                // multiple of 3, while Unity rejects such triangle arrays with an error.
                _subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return _subMeshes.Count; }
            set
            {
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
                if (value >= 1 && _subMeshes.Count > value) _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])_subMeshes[submesh].Clone(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // An index past the last sub-mesh adds sub-meshes here, while Unity reports the
            // sub-mesh index as out of bounds and leaves the mesh unchanged.
            if (submesh >= _subMeshes.Count) subMeshCount = submesh + 1;
            _subMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[_vertices.Length];
            int[] tris = triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(_vertices[tris[i + 1]] - _vertices[tris[i]], _vertices[tris[i + 2]] - _vertices[tris[i]]);
                sums[tris[i]] += n;
                sums[tris[i + 1]] += n;
                sums[tris[i + 2]] += n;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            _normals = sums;
        }

        /// <summary>
        /// Leaves the mesh untouched, unlike Unity, which computes tangents from the normals and
        /// UVs.
        /// </summary>
        public void RecalculateTangents() { }

        /// <summary>
        /// Leaves vertex and triangle order as they are, while Unity may reorder them for
        /// rendering.
        /// </summary>
        public void Optimize() { }

        // Appends every instance's vertices (carried through its matrix) into one sub-mesh.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> tris = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                Mesh source = instance.mesh;
                if (!source) continue;
                int offset = verts.Count;
                foreach (Vector3 v in source._vertices) verts.Add(instance.transform.MultiplyPoint3x4(v));
                for (int i = 0; i < source._vertices.Length; i++)
                {
                    norms.Add(i < source._normals.Length ? instance.transform.MultiplyVector(source._normals[i]).normalized : Vector3.zero);
                    uvs.Add(i < source._uv.Length ? source._uv[i] : Vector2.zero);
                }
                int sub = Math.Min(instance.subMeshIndex, source._subMeshes.Count - 1);
                foreach (int index in source._subMeshes[sub]) tris.Add(index + offset);
            }
            _vertices = verts.ToArray();
            _normals = norms.ToArray();
            _uv = uvs.ToArray();
            triangles = tris.ToArray();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh { name = name, bounds = bounds };
            copy._vertices = _vertices;
            copy._normals = _normals;
            copy._uv = _uv;
            copy._subMeshes = new List<int[]>(_subMeshes);
            return copy;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float shadowStrength = 1f;
    }

    public class ReflectionProbe : Behaviour
    {
        private int _renders;

        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

        // Returns the id of the (never performed) render.
        public int RenderProbe() { return ++_renders; }
    }

    public class LODGroup : Component
    {
        // The forced level (-1 = none), kept.
        public int forcedLOD { get; private set; } = -1;

        public void ForceLOD(int index) { forcedLOD = index; }
    }

    public class Projector : Behaviour { }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        /// <summary>
        /// There is no setter, so this stays default(Color), all zero, in this stub, while Unity
        /// lets it be set.
        /// </summary>
        public static Color ambientSkyColor { get; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
    }

    // Drawing calls are accepted and dropped: nothing renders.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    /// <summary>
    /// Every call does nothing in this stub, unlike Unity's GL, which draws immediate-mode
    /// geometry.
    /// </summary>
    public static class GL
    {
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex(Vector3 v) { }
    }
}
