// Stand-in for UnityEngine's Resources and TextAsset (engine is absent): data files from Engine.ResourcesFolder,
// prefabs that the host registered, and blank placeholders for art that is not shipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        string _text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            _text = text ?? "";
            _bytes = Encoding.UTF8.GetBytes(_text);
        }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                if (_text == null)
                {
                    _text = Encoding.UTF8.GetString(_bytes);
                    if (_text.Length > 0 && _text[0] == '\uFEFF') _text = _text.Substring(1);
                }
                return _text;
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".yml", ".fnt" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".tif", ".exr" };
        static readonly HashSet<string> ArtTypes = new HashSet<string>
        {
            "Texture", "Texture2D", "Texture3D", "RenderTexture", "Sprite", "AudioClip", "Material", "Mesh",
            "Shader", "AnimationClip", "PhysicMaterial", "RuntimeAnimatorController", "TerrainData",
        };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            path = NormalizePath(path);
            GameObject prefab = Engine.GetPrefab(path);
            if (prefab != null)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            string file = FindFile(path);
            Object asset = file != null ? FromFile(file, path, type) : null;
            // When nothing is found, an art type still gives a blank placeholder in this stub,
            // unlike Unity, where Resources.Load returns null for a missing asset.
            return asset ?? (IsArt(type) ? Placeholder(type, path) : null);
        }

        // Every asset of the type under the folder (and its subfolders), prefabs first.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = NormalizePath(path);
            var result = new List<T>();
            string prefix = path.Length == 0 ? "" : path + "/";
            var prefabPaths = new List<string>(Engine.PrefabPaths);
            prefabPaths.Sort(StringComparer.Ordinal);
            bool prefabType = typeof(T).IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(typeof(T));
            foreach (string p in prefabPaths)
                if (prefabType && p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && Load(p, typeof(T)) is T t) result.Add(t);
            string dir = Path.Combine(Engine.ResourcesFolder, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(Engine.ResourcesFolder, f).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (FromFile(f, rel, typeof(T)) is T t) result.Add(t);
                }
            }
            return result.ToArray();
        }

        internal static string NormalizePath(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim().Trim('/');
        }

        internal static void Reset() { cache.Clear(); }

        static string FindFile(string path)
        {
            string basePath = Path.Combine(Engine.ResourcesFolder, path);
            // A path that already ends in its file extension is found here, unlike Unity, where
            // Resources.Load with the extension included returns null.
            if (File.Exists(basePath)) return basePath;
            foreach (string ext in TextExtensions) if (File.Exists(basePath + ext)) return basePath + ext;
            foreach (string ext in ImageExtensions) if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        // A text file gives a TextAsset; any other file gives a placeholder of the art type asked for
        // (an image asked for untyped gives a Texture2D, filled by its LoadImage if it has one).
        static Object FromFile(string file, string path, Type type)
        {
            bool image = Array.IndexOf(ImageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
            if (!image && type.IsAssignableFrom(typeof(TextAsset)))
            {
                if (cache.TryGetValue("TextAsset|" + path, out Object cached) && cached) return cached;
                var ta = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file), isAsset = true };
                cache["TextAsset|" + path] = ta;
                return ta;
            }
            if (image && type == typeof(Object)) type = typeof(Object).Assembly.GetType("UnityEngine.Texture2D") ?? type;
            if (!IsArt(type) || Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0) return null;
            bool fresh = !cache.ContainsKey(type.Name + "|" + path);
            Object asset = Placeholder(type, path);
            MethodInfo loadImage = image && fresh ? type.GetMethod("LoadImage", new[] { typeof(byte[]) }) : null;
            if (loadImage != null)
            {
                try { loadImage.Invoke(asset, new object[] { File.ReadAllBytes(file) }); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return asset;
        }

        static bool IsArt(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && ArtTypes.Contains(t.Name)) return true;
            return false;
        }

        // A blank asset of the type (through its parameterless constructor, public or not), one per path.
        static Object Placeholder(Type type, string path)
        {
            string key = type.Name + "|" + path;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            Object o = ctor != null ? (Object)ctor.Invoke(null) : (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            int slash = path.LastIndexOf('/');
            o.name = path.Substring(slash + 1);
            o.isAsset = true;
            cache[key] = o;
            return o;
        }
    }
}
