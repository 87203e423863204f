// Stand-in for the engine's Camera: no window; it maps screen, viewport and world points
// orthographically around its transform's position (the camera looks along +z, unrotated), with
// the screen size taken from Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The orthographic flag is stored but never read, so every mapping, ScreenPointToRay included,
    /// stays orthographic, whereas Unity projects through a frustum for a perspective camera.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_NearClipPlane = 0.3f;
        TransparencySortMode m_sortMode;
        float m_aspect = -1f;

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public TransparencySortMode transparencySortMode { get { return m_sortMode; } set { m_sortMode = value; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect
        {
            // Screen is fixed at 1080 x 1920 here, so the default aspect is always 0.5625, and
            // with orthographicSize 5 the view spans 5.625 by 10 world units.
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        static List<Camera> LiveCameras()
        {
            List<Camera> list = new List<Camera>();
            foreach (Camera c in FindObjectsOfType<Camera>())
            {
                if (c.Live) list.Add(c);
            }
            list.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth));
            return list;
        }

        // The first enabled camera tagged "MainCamera" (or named "Main Camera").
        public static Camera main
        {
            get
            {
                foreach (Camera c in LiveCameras())
                {
                    if (c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera") return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras { get { return LiveCameras().ToArray(); } }

        float HalfHeight { get { return m_OrthographicSize; } }
        float HalfWidth { get { return m_OrthographicSize * aspect; } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * HalfWidth, c.y + (p.y - 0.5f) * 2f * HalfHeight, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / (2f * HalfWidth) + 0.5f, (w.y - c.y) / (2f * HalfHeight) + 0.5f, w.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

        // A ray from the near plane straight along the view direction (+z).
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 w = ScreenToWorldPoint(new Vector3(s.x, s.y, m_NearClipPlane));
            return new Ray(w, new Vector3(0f, 0f, 1f));
        }
    }
}
