// Stand-in for the engine's physics (Physics, Collider, BoxCollider, Rigidbody, Collision,
// RaycastHit, ForceMode, LayerMask). No simulation: ray casts test enabled BoxColliders on active
// objects as world-space boxes (position and scale of the transform, rotation ignored), and a
// non-kinematic Rigidbody moves its transform by its velocity each FixedUpdate (no gravity,
// no contacts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3(0, 0, 0)); } }

        // World-space box (centre and size) this collider covers; null when it covers nothing.
        internal virtual bool WorldBox(out Vector3 center, out Vector3 size)
        {
            center = transform.position;
            size = new Vector3(0, 0, 0);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = new Vector3(1, 1, 1);
        [SerializeField] Vector3 m_Center;

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        internal override bool WorldBox(out Vector3 c, out Vector3 s)
        {
            Vector3 scale = Renderer.WorldScale(transform);
            Vector3 p = transform.position;
            c = new Vector3(p.x + m_Center.x * scale.x, p.y + m_Center.y * scale.y, p.z + m_Center.z * scale.z);
            s = new Vector3(Mathf.Abs(m_Size.x * scale.x), Mathf.Abs(m_Size.y * scale.y), Mathf.Abs(m_Size.z * scale.z));
            return true;
        }

        /// <summary>
        /// These bounds are still given when the collider is disabled or its object is inactive,
        /// whereas Unity then gives empty bounds.
        /// </summary>
        public override Bounds bounds
        {
            get { Vector3 c, s; WorldBox(out c, out s); return new Bounds(c, s); }
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        Vector3 m_velocity;

        public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        /// <summary>
        /// The velocity changes at once, and Force and Acceleration are scaled by the current
        /// Time.deltaTime. Unity applies the force at the next physics step and leaves a kinematic
        /// body unaffected, but here a kinematic body's velocity still changes.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = m_Mass > 0f ? m_Mass : 1f;
            float dt = Time.deltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_velocity = m_velocity + force * (dt / m); break;
                case ForceMode.Acceleration: m_velocity = m_velocity + force * dt; break;
                case ForceMode.Impulse: m_velocity = m_velocity + force * (1f / m); break;
                default: m_velocity = m_velocity + force; break;
            }
        }

        void FixedUpdate()
        {
            if (m_IsKinematic || !gameObject.activeInHierarchy) return;
            transform.position = transform.position + m_velocity * Time.deltaTime;
        }
    }

    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Every hit, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction;
            foreach (Collider col in Object.FindObjectsOfType<Collider>())
            {
                if (col == null || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 c, s;
                if (!col.WorldBox(out c, out s)) continue;
                float t;
                // A box that holds the ray's origin counts here as a hit at distance 0, whereas
                // Unity's Raycast does not detect colliders the ray starts inside.
                if (!IntersectBox(o, d, c, s, out t) || t > maxDistance) continue;
                RaycastHit h = new RaycastHit();
                h.collider = col;
                h.distance = t;
                h.point = o + d * t;
                hits.Add(h);
            }
            // Sorting by distance fixes the order here, whereas Unity's RaycastAll returns its
            // hits in no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test; t is the entry distance along the ray (0 when the origin is inside).
        static bool IntersectBox(Vector3 o, Vector3 d, Vector3 c, Vector3 s, out float t)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, cs = { c.x, c.y, c.z }, ss = { s.x, s.y, s.z };
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                float lo = cs[i] - ss[i] * 0.5f, hi = cs[i] + ss[i] * 0.5f;
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < lo || os[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - os[i]) / ds[i], t2 = (hi - os[i]) / ds[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            t = tMin;
            return true;
        }
    }

    public struct LayerMask
    {
        // Built-in layers; any other name gets the next free number and keeps it.
        static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { LayerMask m; m.m_Mask = mask; return m; }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            lock (s_layers)
            {
                int layer;
                if (s_layers.TryGetValue(layerName, out layer)) return layer;
                // An unknown name is given the lowest free layer from 8 upwards, and -1 only once
                // all 32 are taken. Unity's NameToLayer returns -1 for any name not set up in the
                // project.
                for (layer = 8; layer < 32 && s_layers.ContainsValue(layer); layer++) { }
                if (layer >= 32) return -1;
                s_layers[layerName] = layer;
                return layer;
            }
        }
    }
}
