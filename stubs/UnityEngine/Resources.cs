// Stand-in for the engine's Resources and TextAsset: prefabs and assets the host registered by
// path, text files under <AssetsPath>/Resources.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal static TextAsset FromBytes(string name, byte[] bytes) { return new TextAsset { m_bytes = bytes, m_name = name }; }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (EngineLoop.s_prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab) && !prefab.m_destroyed) return prefab;
            if (EngineLoop.s_assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset) && !asset.m_destroyed) return asset;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_textExtensions)
                {
                    string file = Path.Combine(EngineLoop.AssetsPath, "Resources", path + ext);
                    // Each call reads the file again and returns a new TextAsset, whereas the
                    // engine hands back the object it already loaded.
                    if (File.Exists(file)) return TextAsset.FromBytes(Path.GetFileName(path), File.ReadAllBytes(file));
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing here; the engine frees the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}
