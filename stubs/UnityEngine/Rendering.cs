// Stand-in for the engine's rendering types (Renderer, SpriteRenderer, MeshRenderer, Sprite,
// Material, Shader, Texture, Texture2D, RenderTexture, Graphics and their enums): state holders,
// nothing is drawn. Renderer bounds follow the transform (position and scale; rotation ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader carrying the given name, whereas the engine's Shader.Find
        /// returns null for a name it doesn't know.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_width = 1;
        [SerializeField] protected int m_height = 1;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_width = width;
            m_height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        Color[] Pixels { get { return m_pixels ?? (m_pixels = new Color[m_width * m_height]); } }

        /// <summary>
        /// Coordinates outside the texture are dropped here, whereas the engine clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height) Pixels[y * m_width + x] = color;
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }

    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads do nothing, so dest keeps its contents, unlike the engine, which renders
        /// source into dest, through the material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        T Get<T>(string name, T fallback) { object v; return m_props.TryGetValue(name, out v) && v is T ? (T)v : fallback; }

        public void SetFloat(string name, float value) { m_props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { m_props[name] = value; }
        public void SetVector(string name, Vector4 value) { m_props[name] = value; }
        public void SetTexture(string name, Texture value) { m_props[name] = value; }
    }

    public sealed class Sprite : Object
    {
        // A blank sprite is 100 x 100 pixels at 1 pixel per unit (the game's world is in pixel units).
        Rect m_rect = new Rect(0, 0, 100, 100);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        float m_pixelsPerUnit = 1f;

        public Rect rect { get { return m_rect; } }

        // Local-space size and centre in world units.
        internal Vector3 Size { get { return new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f); } }
        internal Vector3 Center
        {
            get { return new Vector3((0.5f - m_pivot.x) * m_rect.width / m_pixelsPerUnit, (0.5f - m_pivot.y) * m_rect.height / m_pixelsPerUnit, 0f); }
        }
        public Bounds bounds { get { return new Bounds(Center, Size); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        // Scale of the transform in the world (rotation ignored).
        internal static Vector3 WorldScale(Transform t)
        {
            Vector3 s = new Vector3(1, 1, 1);
            for (; t != null; t = t.parent)
            {
                Vector3 l = t.localScale;
                s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            return s;
        }

        internal static Bounds WorldBounds(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 s = WorldScale(t);
            Vector3 p = t.position;
            return new Bounds(new Vector3(p.x + localCenter.x * s.x, p.y + localCenter.y * s.y, p.z + localCenter.z * s.z),
                new Vector3(Mathf.Abs(localSize.x * s.x), Mathf.Abs(localSize.y * s.y), Mathf.Abs(localSize.z * s.z)));
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0, 0, 0)); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                Vector3 c = m_Sprite.Center;
                if (m_FlipX) c.x = -c.x;
                return WorldBounds(transform, c, m_Sprite.Size);
            }
        }
    }

    /// <summary>
    /// With no mesh, its bounds are the base Renderer's zero-size box at the transform's position,
    /// whereas the engine's come from the mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
