// Stand-in for the engine's web and bundle loading (WWW, WWWForm, AssetBundle, AssetBundleRequest,
// Caching, JsonUtility). Nothing goes on the network: WWW reads file:// URLs and existing local
// paths, and fails every other URL with the error "no network". An asset bundle file here is a JSON
// object of asset name -> text (a non-string value stands for its own JSON text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] m_bytes;
        AssetBundle m_bundle;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        /// <summary>
        /// The request finishes inside the constructor, so isDone is true and progress is 1 at
        /// once, while Unity's WWW loads over later frames. postData and headers are ignored here,
        /// where Unity would send a POST.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string path = LocalPath(url);
            if (path == null)
            {
                error = "no network";
            }
            else if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
            }
            else
            {
                m_bytes = File.ReadAllBytes(path);
            }
            isDone = true;
        }

        // file:// URLs and plain paths of existing files are local; anything else would need the
        // network.
        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                if (p.StartsWith("/") && p.Length > 2 && p[2] == ':') p = p.Substring(1);
                return p;
            }
            if (url.Contains("://")) return null;
            return File.Exists(url) ? url : null;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string text { get { return m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : ""; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_bundle == null && m_bytes != null) m_bundle = AssetBundle.LoadFromMemory(m_bytes);
                return m_bundle;
            }
        }

        // A blank clip named after the file.
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            if (m_bytes == null) return null;
            return new AudioClip(Path.GetFileNameWithoutExtension(LocalPath(url) ?? url), 1f);
        }

        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public AssetBundleRequest() { isDone = true; progress = 1f; }
        internal AssetBundleRequest(Object asset) : this()
        {
            this.asset = asset;
        }

        public Object asset { get; private set; }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, string> m_texts = new Dictionary<string, string>();
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            JObject root;
            try
            {
                root = JObject.Parse(Encoding.UTF8.GetString(binary));
            }
            catch (JsonException e)
            {
                Debug.LogError("AssetBundle: not a bundle (" + e.Message + ")");
                return null;
            }
            AssetBundle b = new AssetBundle();
            foreach (JProperty p in root.Properties())
            {
                b.m_texts[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
            }
            return b;
        }

        // An asset is named by its key, case-insensitively, or by the key's file name without
        // extension.
        string Find(string name)
        {
            if (name == null) return null;
            if (m_texts.ContainsKey(name)) return name;
            foreach (string key in m_texts.Keys)
            {
                if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase))
                    return key;
            }
            return null;
        }

        public bool Contains(string name) { return Find(name) != null; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        // A TextAsset holds the asset's text; any other kind is a blank placeholder of that type.
        public Object LoadAsset(string name, Type type)
        {
            string key = Find(name);
            if (key == null) return null;
            if (type == null) type = typeof(Object);
            string cacheKey = key + "|" + type.FullName;
            Object obj;
            if (m_loaded.TryGetValue(cacheKey, out obj) && obj != null) return obj;
            string shortName = Path.GetFileNameWithoutExtension(key);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                obj = new TextAsset(m_texts[key]);
            }
            else if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(shortName);
                go.SetActive(false);
                Object.DontDestroyOnLoad(go);
                obj = go;
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
            {
                // A Component type gives null here, while Unity can return that component from a
                // loaded prefab.
                obj = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                return null;
            }
            obj.name = shortName;
            m_loaded[cacheKey] = obj;
            return obj;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }

        /// <summary>
        /// Loads at once and returns a finished request, while Unity's request completes over later
        /// frames.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return new AssetBundleRequest(asset);
        }

        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return asset != null ? new[] { asset } : new Object[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // Unload(true) only drops this bundle's cache of loaded objects; Unity also destroys
            // them.
            if (unloadAllLoadedObjects) m_loaded.Clear();
            m_texts = new Dictionary<string, string>();
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Always false here; Unity reports whether that version is in its cache.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return false; }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Newtonsoft also writes public properties and dictionaries, which Unity's JsonUtility
            // leaves out.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }

    }
}
