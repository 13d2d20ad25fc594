// Stands in for the engine's asset loading (Resources, AssetBundle, WWW, WWWForm) and asset
// types (AudioClip, Texture, Texture2D, Material, Shader, TextAsset). The game's art is absent:
// prefabs load as placeholder GameObjects, other assets as blank instances; its text data ships in
// src/Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>The placeholder prefab for a path (one per path, as the engine returns one asset).</summary>
        internal static GameObject Prefab(string path)
        {
            Object asset;
            if (!s_cache.TryGetValue("prefab:" + path, out asset))
            {
                asset = GameObject.CreatePlaceholderAsset(path);
                s_cache["prefab:" + path] = asset;
            }
            return (GameObject)asset;
        }

        internal static void Clear() { s_cache.Clear(); }

        /// <summary>An asset's name: the last part of its resource path.</summary>
        internal static string AssetName(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// A placeholder prefab for GameObject (or no type); the prefab's component for a component
        /// type; for TextAsset the file of that path (with any extension) under Application.dataPath/Resources,
        /// else null; else a blank asset of the type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (type == null || type == typeof(Object) || type == typeof(GameObject))
                return Prefab(path);
            if (typeof(Component).IsAssignableFrom(type))
                return Prefab(path).GetComponent(type);
            if (type == typeof(TextAsset))
                return TextAsset.FromFile(System.IO.Path.Combine(Application.dataPath, "Resources", path));
            if (type == typeof(Texture))
                type = typeof(Texture2D);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
                return null;
            string key = type.FullName + ":" + path;
            Object asset;
            if (!s_cache.TryGetValue(key, out asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = AssetName(path);
                s_cache[key] = asset;
            }
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundle : Object
    {
        readonly string m_path;

        internal AssetBundle(string path)
        {
            m_path = path.EndsWith(".unity3d") ? path.Substring(0, path.Length - ".unity3d".Length) : path;
            name = m_path;
        }

        public static AssetBundle LoadFromFile(string path) { return new AssetBundle(path); }

        /// <summary>A placeholder prefab whose resource path is the bundle path without ".unity3d".</summary>
        public Object mainAsset { get { return Resources.Prefab(m_path); } }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>
    /// Done at once (or when the web server stand-in's delay has passed). A local file (an asset bundle) gives its bundle; an address on this machine
    /// (the game's web server, see WebServer) gets the server stand-in's answer; any other remote
    /// url reaches no network.
    /// </summary>
    public class WWW : IDisposable
    {
        readonly bool m_remote;
        readonly string m_text = string.Empty;
        readonly float m_doneAt;
        AssetBundle m_bundle;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            m_remote = url.StartsWith("http://") || url.StartsWith("https://");
            if (m_remote && WebServer.Serves(url))
            {
                m_text = WebServer.Request(url, form != null ? form.m_fields : null);
                m_doneAt = Time.realtimeSinceStartup + WebServer.AnswerDelay(url);
                Debug.Log("WWW: " + url + " (web server stand-in: " + (m_text ?? "404 Not Found") + ")");
                if (m_text == null)
                {
                    m_text = string.Empty;
                    error = "404 Not Found";
                }
            }
            else if (m_remote)
            {
                error = "Cannot connect to destination host";
                Debug.Log("WWW: " + url + " (no network in the stand-in)");
            }
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return Time.realtimeSinceStartup >= m_doneAt; } }
        public string text { get { return m_text; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_bundle == null && !m_remote)
                    m_bundle = new AssetBundle(url);
                return m_bundle;
            }
        }

        public void Dispose() { }
    }

    /// <summary>The fields of a form posted with WWW.</summary>
    public class WWWForm
    {
        internal readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) { m_fields[fieldName] = value; }
    }

    public class TextAsset : Object
    {
        string m_text = string.Empty;

        /// <summary>The text file at that path with any extension (.txt, .xml, ...), as the engine imports them.</summary>
        internal static TextAsset FromFile(string path)
        {
            string folder = System.IO.Path.GetDirectoryName(path);
            string[] files = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(path) + ".*") : new string[0];
            return files.Length > 0 ? new TextAsset { m_text = System.IO.File.ReadAllText(files[0]) } : null;
        }

        public string text { get { return m_text; } }
    }

    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public float length { get { return 0f; } }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture : Object
    {
        protected Texture() { }
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels = new Color[0];

        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }

        public void Apply() { }

        /// <summary>The picture's file: blank, as nothing reads it (the game only checks that the file is there).</summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class Shader : Object
    {
        Shader()
        {
        }

        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    /// <summary>Keeps its shader, name, texture, color and the properties set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.m_properties)
            {
                m_properties[p.Key] = p.Value;
            }
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string propertyName) { return m_properties.ContainsKey(propertyName); }
        public void SetTexture(string propertyName, Texture texture) { m_properties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get(propertyName, (Texture)null); }
        public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_properties[propertyName + "_ST.scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST.scale", new Vector2(1f, 1f)); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_properties[propertyName + "_ST.offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", new Vector2(0f, 0f)); }

        T Get<T>(string propertyName, T fallback)
        {
            object v;
            return m_properties.TryGetValue(propertyName, out v) && v is T ? (T)v : fallback;
        }
    }
}
