// Stand-in for UnityEngine's Material, MaterialPropertyBlock and Shader (engine is absent): properties and globals kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Shader shader;

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source._floats) _floats[p.Key] = p.Value;
            foreach (var p in source._colors) _colors[p.Key] = p.Value;
            foreach (var p in source._vectors) _vectors[p.Key] = p.Value;
            foreach (var p in source._matrices) _matrices[p.Key] = p.Value;
            foreach (var p in source._textures) _textures[p.Key] = p.Value;
            _keywords.UnionWith(source._keywords);
        }

        // "_Color" (white until set) and "_MainTex".
        public Color color
        {
            // Only values from SetColor or this setter are seen, so a "_Color" set through
            // SetVector is not returned here, while Unity keeps colors and vectors in one shared
            // property.
            get { Color c; return _colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { _colors["_Color"] = value; }
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public void SetColor(string name, Color value) { _colors[name] = value; }
        public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { _matrices[name] = value; }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }

        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }

        // No passes to activate; reports success.
        public bool SetPass(int pass) { return true; }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public void Clear() { _floats.Clear(); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (var p in other._floats) _floats[p.Key] = p.Value;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();

        internal Shader() { }

        // Every name gives a shader (one instance per name): no shader is ever missing here.
        public static Shader Find(string name)
        {
            Shader shader;
            // Unlike Unity, where Find returns null for a name that matches no shader.
            if (!_shaders.TryGetValue(name ?? "", out shader) || shader == null)
                _shaders[name ?? ""] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>
        /// Globals are only stored and nothing reads them back, unlike Unity, where every shader
        /// sees them when it renders.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) { _globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { _globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { _globals[name] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { _globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { _globals[name] = value; }
    }
}
