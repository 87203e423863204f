// Stand-in for the engine's UnityEngine.Object: names, ids, "destroyed compares == null",
// Destroy at the end of the frame, Instantiate (tree clone), FindObjectOfType(s), DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        internal string m_name = "";

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// The name of a destroyed object can still be read and set here, whereas Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an && bn) return true;
            if (bn) return a.m_destroyed;
            if (an) return b.m_destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.m_destroyed; }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && m_destroyed;
        }

        public override int GetHashCode() { return m_id; }

        public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        // ---- destruction ----
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            EngineLoop.s_pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (!(go.m_transform.m_parent is null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_scene = EngineLoop.DontDestroyScene;
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindAll(type, true)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>(EngineLoop.FindAll(type, false));
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Cloner.CloneTree(go, null);
            if (original is Component c)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Cloner.CloneTree(c.gameObject, map);
                return (Object)map[c];
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_id = ++s_nextId;
            copy.m_name = original.m_name + "(Clone)";
            Cloner.CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), false);
            return copy;
        }
    }

    // Clones a GameObject tree the way the engine does: the serialized state of every component,
    // with references into the cloned tree pointing at the clones.
    internal static class Cloner
    {
        static readonly HashSet<Type> s_engineBases = new HashSet<Type>
        { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool IsSystem(Type t) { return t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System"); }

        internal static bool IsGameSerializableClass(Type t)
        {
            return !IsStandIn(t) && !IsSystem(t) && !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        // A type the engine would serialize in a field of a game script.
        internal static bool IsSerializableType(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (IsStandIn(t)) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsValueType) return !IsSystem(t) && t.IsDefined(typeof(SerializableAttribute), false);
            return IsGameSerializableClass(t);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
#pragma warning disable SYSLIB0050 // the engine's own rule: [NonSerialized] fields are not serialized

            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
#pragma warning restore SYSLIB0050
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            if (map == null) map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneGO(src, null, map, pairs, made);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map, !IsStandIn(p.Key.GetType()));
                if (p.Key is Behaviour b) ((Behaviour)p.Value).m_enabled = b.m_enabled;
            }
            root.m_name = src.m_name + "(Clone)";
            Transform st = src.m_transform, rt = root.m_transform;
            rt.m_localPosition = st.position;
            rt.m_localRotation = st.rotation;
            rt.m_localScale = st.m_localScale;
            foreach (GameObject g in made) EngineLoop.RegisterObject(g);
            if (!EngineLoop.s_holding) EngineLoop.ActivateTree(root);
            return root;
        }

        static GameObject CloneGO(GameObject g, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
        {
            GameObject c = new GameObject(true);
            made.Add(c);
            c.m_name = g.m_name; c.m_tag = g.m_tag; c.layer = g.layer; c.m_activeSelf = g.m_activeSelf; c.hideFlags = g.hideFlags;
            map[g] = c;
            foreach (Component comp in g.m_components)
            {
                Component cc = EngineLoop.CreateComponent(comp.GetType());
                cc.m_gameObject = c;
                cc.m_name = comp.m_name;
                c.m_components.Add(cc);
                if (comp is Transform ot)
                {
                    Transform nt = (Transform)cc;
                    c.m_transform = nt;
                    nt.m_localPosition = ot.m_localPosition; nt.m_localRotation = ot.m_localRotation; nt.m_localScale = ot.m_localScale;
                    nt.m_parent = parent;
                    if (!(parent is null)) parent.m_children.Add(nt);
                }
                map[comp] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(comp, cc));
            }
            foreach (Transform child in g.m_transform.m_children.ToArray()) CloneGO(child.m_gameObject, c.m_transform, map, pairs, made);
            return c;
        }

        // Copies the fields of src into dst. Game types: the serialized fields only (the rest keep
        // what the constructor gave them); stand-in types: every field below the core classes.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool serializedOnly, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && !s_engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!standIn && serializedOnly && !IsSerializedField(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (depth > 7) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (IsStandIn(t) || IsGameSerializableClass(t))
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, !IsStandIn(t), depth + 1);
                return n;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                try { return Activator.CreateInstance(t, v); } catch (Exception) { }
            }
            return v;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate np = part;
                if (part.Target != null && map.TryGetValue(part.Target, out object nt))
                    np = Delegate.CreateDelegate(part.GetType(), nt, part.Method);
                result = Delegate.Combine(result, np);
            }
            return result;
        }
    }
}
