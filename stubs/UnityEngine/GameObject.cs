// Stand-in for the engine's UnityEngine.GameObject: components, active state, tag/layer, Find,
// SendMessage by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A scene object that holds components and walks its transform tree to answer active-state,
    /// component-lookup, Find and SendMessage queries, with registration and refresh going through
    /// EngineLoop.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal string m_tag = "Untagged";
        internal string m_scene;        // meaningful on roots
        internal bool m_template;       // root of a prefab template (outside every scene)
        internal bool m_hidden;         // root holding blank placeholders (not found by Find)

        internal GameObject(bool bare) { }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = (Transform)EngineLoop.AttachComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            EngineLoop.RegisterObject(this);
            if (components == null) return;
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws for a tag that is not defined in the
        /// tag manager, and FindGameObjectWithTag in this stub returns null for such a tag instead
        /// of throwing.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        /// <summary>
        /// This stub stores any int as the layer. Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                GameObject g = this;
                while (true)
                {
                    if (!g.m_activeSelf) return false;
                    Transform p = g.m_transform.m_parent;
                    if (p is null) return !g.m_template;
                    g = p.m_gameObject;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            EngineLoop.ActivateTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
                    if (r != null && !r.IsAbstract && GetComponent(r) is null && r != typeof(Transform)) AddComponent(r);
            Component c = EngineLoop.AttachComponent(this, componentType);
            if (!EngineLoop.s_holding) EngineLoop.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (!c.m_destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components) if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_transform.m_children)
            {
                T found = child.m_gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components) if (!c.m_destroyed && c is T t) list.Add(t);
            foreach (Transform child in m_transform.m_children) child.m_gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // This stub walks up the parents without checking whether each object is active.
            // Unity's parameterless GetComponentInParent returns only components on active
            // GameObjects.
            for (Transform t = m_transform; !(t is null); t = t.m_parent)
            {
                T found = t.m_gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject g in EngineLoop.WorldObjects())
            {
                if (!g.activeInHierarchy) continue;
                GameObject cur = g;
                bool ok = true;
                for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--)
                {
                    if (cur is null || cur.m_name != parts[i]) { ok = false; break; }
                    Transform p = cur.m_transform.m_parent;
                    cur = p is null ? null : p.m_gameObject;
                }
                if (ok && (!rooted || cur is null)) return g;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.WorldObjects()) if (g.m_tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_components.ToArray())
                {
                    if (c.m_destroyed) continue;
                    MethodInfo mi = EngineLoop.FindMethod(c.GetType(), methodName, 1);
                    object[] args = null;
                    if (mi != null)
                    {
                        Type pt = mi.GetParameters()[0].ParameterType;
                        if (value == null ? pt.IsValueType : !pt.IsInstanceOfType(value)) mi = null;
                        else args = new[] { value };
                    }
                    if (mi == null) mi = EngineLoop.FindMethod(c.GetType(), methodName, 0);
                    if (mi == null) continue;
                    found = true;
                    EngineLoop.Call(mi, c, args);
                }
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
