// Stand-in for the engine's player loop: the host's handle on the stand-in engine (frames, scenes,
// prefabs, the world of objects, message dispatch by name, blank placeholders for unset references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Replaces Unity's real-time player loop with a fixed step the host drives: each Step advances
    /// one 1/30 s frame, runs due Defer actions, then Start for newly live components, one
    /// FixedUpdate, Update, coroutines, Invokes, LateUpdate, end-of-frame coroutines and finally
    /// queued Destroy calls. Messages are found by reflection through FindMethod, cached per type,
    /// name and parameter count. Scenes come from registered build callbacks rather than scene
    /// files, and unset serialized engine references get hidden blank objects instead of staying
    /// null as in Unity.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step lasts exactly Dt whatever the host's speed, so after 30 steps s_time is 1.0,
        /// unlike Unity's measured frame times.
        /// </summary>
        internal const double Dt = 1.0 / 30.0;
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        const string HiddenScene = "(hidden)";

        internal static int s_frame;
        internal static double s_time;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Component> s_live = new List<Component>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<int, Action>> s_deferred = new List<KeyValuePair<int, Action>>();
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<string> s_loadedScenes = new List<string>();
        internal static string s_activeScene = "";
        internal static bool s_holding;
        static string s_buildingScene;
        static List<GameObject> s_built;
        static GameObject s_prefabHolder;
        static string s_dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "save");

        internal struct InvokeEntry { public MonoBehaviour owner; public string method; public double due; }

        // ---- the host's handle ----
        public static bool QuitRequested { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string AssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        internal static string DataPath { get { Directory.CreateDirectory(s_dataPath); return s_dataPath; } }

        /// <summary>Every line the Debug stand-in prints: (level, message).</summary>
        public static event Action<string, string> Logged;
        internal static void RaiseLogged(string level, string message) { Logged?.Invoke(level, message); }

        public static void SetDataPath(string path) { s_dataPath = Path.GetFullPath(path); Directory.CreateDirectory(s_dataPath); }

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
        internal static bool HasScene(string name) { return s_scenes.ContainsKey(name); }

        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            s_prefabs[resourcesPath] = prefab;
            List<GameObject> tree = new List<GameObject>();
            Collect(prefab, tree);
            FillPlaceholders(tree, null);
        }

        /// <summary>Any other asset Resources.Load answers by path (a game ScriptableObject, an AudioClip, ...).</summary>
        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            s_assets[resourcesPath] = asset;
            if (!Cloner.IsStandIn(asset.GetType())) FillFields(asset, () => PrefabHolder(), 0);
        }

        /// <summary>A template outside every scene: no messages, not found; Instantiate gives a live copy.
        /// Parent its children to it before adding their components.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_template = true;
            go.m_scene = null;
            return go;
        }

        public static void SetField(object target, string fieldName, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(fieldName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(target, Coerce(value, f.FieldType));
                return;
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        /// <summary>
        /// Host values are fitted to the field type: an enum accepts its name as a string or a
        /// number, arrays and List&lt;T&gt; are rebuilt element by element from any sequence, and
        /// anything else goes through Convert.ChangeType, so a double 2.0 can fill a float field.
        /// </summary>
        static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type.IsArray && value is IEnumerable seq)
            {
                List<object> items = new List<object>();
                foreach (object o in seq) items.Add(o);
                Array arr = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Coerce(items[i], type.GetElementType()), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable seq2)
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in seq2) list.Add(Coerce(o, type.GetGenericArguments()[0]));
                return list;
            }
            return Convert.ChangeType(value, type);
        }

        public static void Defer(Action action, int frames = 1)
        {
            s_deferred.Add(new KeyValuePair<int, Action>(s_frame + Math.Max(1, frames), action));
        }

        public static void Step()
        {
            s_frame++;
            s_time += Dt;
            s_live.RemoveAll(c => { if (c.m_on) return false; c.m_inLive = false; return true; });
            s_objects.RemoveAll(g => g.m_destroyed);
            RunDeferred();
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Component c in s_live.ToArray())
                {
                    if (!c.m_on || c.m_started || c.m_destroyed) continue;
                    c.m_started = any = true;
                    object r = Send(c, "Start");
                    if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_destroyed) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
            // FixedUpdate runs exactly once per Step, whereas Unity runs it zero or more times per
            // frame to hold a fixed physics rate.
            Pass("FixedUpdate");
            Pass("Update");
            CoroutineRunner.Resume(false);
            RunInvokes();
            Pass("LateUpdate");
            CoroutineRunner.Resume(true);
            // Unity carries out Destroy before rendering, so before WaitForEndOfFrame resumes;
            // here queued destroys land after it, in up to ten rounds so destroys queued by
            // OnDestroy handlers are also drained, with any left over waiting for the next Step.
            for (int guard = 0; guard < 10 && s_pendingDestroy.Count > 0; guard++)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Dt - 1e-6)); }

        /// <summary>The app goes to the background (true) or comes back (false), as the device reports it.</summary>
        public static void SetPaused(bool paused)
        {
            if (paused) { SendToAll("OnApplicationFocus", false); SendToAll("OnApplicationPause", true); }
            else { SendToAll("OnApplicationPause", false); SendToAll("OnApplicationFocus", true); }
        }

        static void SendToAll(string message, object arg)
        {
            foreach (Component c in s_live.ToArray())
            {
                if (!c.m_on || c.m_destroyed) continue;
                MethodInfo mi = FindMethod(c.GetType(), message, 1);
                if (mi != null) Call(mi, c, new[] { arg });
            }
        }

        /// <summary>A fresh world for a test: everything destroyed, registries cleared, time 0.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject g in s_objects.ToArray()) if (g.m_transform.m_parent is null) DestroyNow(g);
            foreach (GameObject g in s_objects) g.m_destroyed = true;
            s_objects.Clear(); s_live.Clear(); s_pendingDestroy.Clear(); s_deferred.Clear(); s_invokes.Clear();
            CoroutineRunner.Clear();
            s_scenes.Clear(); s_prefabs.Clear(); s_assets.Clear(); s_loadedScenes.Clear();
            s_activeScene = ""; s_holding = false; s_buildingScene = null; s_built = null; s_prefabHolder = null;
            s_frame = 0; s_time = 0;
            QuitRequested = false;
            OpenedUrls.Clear();
            // Seeding Random with 0 makes every test replay the same sequence, whereas Unity seeds
            // it differently at each start.
            Random.InitState(0);
            SetDataPath(dataPath);
            PlayerPrefs.Unload();
        }

        // ---- frame parts ----
        static void RunDeferred()
        {
            List<Action> due = new List<Action>();
            s_deferred.RemoveAll(p => { if (p.Key > s_frame) return false; due.Add(p.Value); return true; });
            foreach (Action a in due)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Pass(string message)
        {
            foreach (Component c in s_live.ToArray())
            {
                if (!c.m_on || !c.m_started || c.m_destroyed) continue;
                Send(c, message);
            }
        }

        static void RunInvokes()
        {
            List<InvokeEntry> due = new List<InvokeEntry>();
            // Invokes are checked once per Step, so delays round up to whole steps: an entry due
            // at 0.05 s is still pending at 0.0333 after Step 1 and runs on Step 2 at 0.0667.
            s_invokes.RemoveAll(e => { if (e.due > s_time + 1e-6) return false; due.Add(e); return true; });
            foreach (InvokeEntry e in due)
            {
                if (e.owner.m_destroyed) continue;
                MethodInfo mi = FindMethod(e.owner.GetType(), e.method, 0);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(mi, e.owner, null);
            }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == paramCount) { found = mi; break; }
            s_methods[key] = found;
            return found;
        }

        internal static object Call(MethodInfo mi, object target, object[] args)
        {
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static object Send(Component c, string message)
        {
            MethodInfo mi = FindMethod(c.GetType(), message, 0);
            return mi == null ? null : Call(mi, c, null);
        }

        // ---- the world ----
        internal static void RegisterObject(GameObject go)
        {
            s_objects.Add(go);
            go.m_scene = s_buildingScene ?? s_activeScene;
            if (s_built != null) s_built.Add(go);
        }

        internal static Component CreateComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static Component AttachComponent(GameObject go, Type type)
        {
            Component c = CreateComponent(type);
            c.m_gameObject = go;
            go.m_components.Add(c);
            return c;
        }

        static GameObject RootOf(GameObject go) { Transform t = go.m_transform; while (!(t.m_parent is null)) t = t.m_parent; return t.m_gameObject; }

        internal static string SceneOf(GameObject go) { return RootOf(go).m_scene; }

        static bool IsWorld(GameObject go) { GameObject r = RootOf(go); return !r.m_template && !r.m_hidden; }

        internal static IEnumerable<GameObject> WorldObjects()
        {
            foreach (GameObject g in s_objects.ToArray()) if (!g.m_destroyed && IsWorld(g)) yield return g;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool first)
        {
            foreach (GameObject g in WorldObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) { yield return c; if (first) break; }
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.m_transform.m_children) Collect(c.m_gameObject, into);
        }

        // Brings a component's messages in line with its state: Awake on first activation,
        // OnEnable/OnDisable as it goes live or not.
        internal static void Refresh(Component c)
        {
            if (c.m_destroyed) return;
            bool goActive = c.m_gameObject.activeInHierarchy;
            if (goActive && !s_holding && !c.m_awoken)
            {
                c.m_awoken = true;
                Send(c, "Awake");
                if (c.m_destroyed) return;
                goActive = c.m_gameObject.activeInHierarchy;
            }
            bool on = goActive && c.m_awoken && (!(c is Behaviour b) || b.m_enabled);
            if (on && !c.m_on)
            {
                c.m_on = true;
                if (!c.m_inLive) { c.m_inLive = true; s_live.Add(c); }
                Send(c, "OnEnable");
            }
            else if (!on && c.m_on)
            {
                c.m_on = false;
                Send(c, "OnDisable");
            }
            if (!goActive && c is MonoBehaviour mb && !c.m_gameObject.m_template) CoroutineRunner.StopAll(mb);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray()) Refresh(c);
            foreach (Transform t in go.m_transform.m_children.ToArray()) ActivateTree(t.m_gameObject);
        }

        static void ActivateAll()
        {
            foreach (GameObject g in s_objects.ToArray()) if (!g.m_destroyed && g.m_transform.m_parent is null) ActivateTree(g);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                        if (c.m_on) { c.m_on = false; Send(c, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                        if (c.m_awoken && !c.m_destroyed) Send(c, "OnDestroy");
                Transform p = go.m_transform.m_parent;
                if (!(p is null)) { p.m_children.Remove(go.m_transform); go.m_scene = SceneOf(p.m_gameObject); go.m_transform.m_parent = null; }
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components) Kill(c);
                }
            }
            else if (o is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (comp.m_on) { comp.m_on = false; Send(comp, "OnDisable"); }
                if (comp.m_awoken) Send(comp, "OnDestroy");
                comp.m_gameObject.m_components.Remove(comp);
                Kill(comp);
            }
            else o.m_destroyed = true;
        }

        static void Kill(Component c)
        {
            c.m_destroyed = true;
            c.m_on = false;
            if (c is MonoBehaviour mb)
            {
                CoroutineRunner.StopAll(mb);
                s_invokes.RemoveAll(e => ReferenceEquals(e.owner, mb));
            }
        }

        // ---- scenes ----
        internal static void BuildScene(string name, LoadSceneMode mode)
        {
            // Scenes are code here: the registered callback builds the objects while Awake is held
            // back, so no Awake runs until the whole scene, nested loads included, exists; a
            // Single load first destroys every root except templates, DontDestroyOnLoad objects
            // and hidden placeholder holders, and a callback that throws is logged with the scene
            // kept as far as built.
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in s_objects.ToArray())
                    if (!g.m_destroyed && g.m_transform.m_parent is null && !g.m_template && g.m_scene != DontDestroyScene && g.m_scene != HiddenScene)
                        DestroyNow(g);
                s_loadedScenes.Clear();
                s_activeScene = name;
            }
            else if (s_loadedScenes.Count == 0) s_activeScene = name;
            s_loadedScenes.Add(name);
            string prevScene = s_buildingScene; bool prevHold = s_holding; List<GameObject> prevBuilt = s_built;
            s_buildingScene = name; s_holding = true; s_built = new List<GameObject>();
            try { s_scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
            List<GameObject> built = s_built;
            FillPlaceholders(built, name);
            s_buildingScene = prevScene; s_holding = prevHold; s_built = prevBuilt;
            if (prevBuilt != null) prevBuilt.AddRange(built);
            if (!s_holding) ActivateAll();
        }

        internal static bool UnloadScene(string name)
        {
            if (!s_loadedScenes.Remove(name)) { Debug.LogError("Scene to unload is invalid: " + name); return false; }
            foreach (GameObject g in s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent is null && !g.m_template && g.m_scene == name) DestroyNow(g);
            if (s_activeScene == name) s_activeScene = s_loadedScenes.Count > 0 ? s_loadedScenes[0] : "";
            return true;
        }

        // ---- blank placeholders for engine-typed references left unset ----
        static GameObject PrefabHolder()
        {
            if (s_prefabHolder is null || s_prefabHolder.m_destroyed)
            {
                s_prefabHolder = new GameObject("(placeholders)");
                s_prefabHolder.m_hidden = true;
                s_prefabHolder.m_scene = HiddenScene;
            }
            return s_prefabHolder;
        }

        static void FillPlaceholders(List<GameObject> gos, string scene)
        {
            GameObject sceneHolder = null;
            Func<GameObject> forScene = () =>
            {
                if (sceneHolder is null) { sceneHolder = new GameObject("(placeholders)"); sceneHolder.m_hidden = true; sceneHolder.m_scene = scene; }
                return sceneHolder;
            };
            foreach (GameObject go in gos.ToArray())
            {
                if (go.m_destroyed) continue;
                Func<GameObject> holder = scene == null || RootOf(go).m_template ? PrefabHolder : forScene;
                foreach (Component c in go.m_components.ToArray())
                    if (!Cloner.IsStandIn(c.GetType())) FillFields(c, holder, 0);
            }
        }

        static void FillFields(object target, Func<GameObject> holder, int depth)
        {
            for (Type t = target.GetType(); t != null && !Cloner.IsStandIn(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Cloner.IsSerializedField(f)) continue;
                    object v = f.GetValue(target);
                    if (v == null)
                    {
                        object blank = MakeBlank(f.FieldType, f.Name, holder, depth);
                        if (blank != null) f.SetValue(target, blank);
                    }
                    else if (depth < 6 && Cloner.IsGameSerializableClass(v.GetType())) FillFields(v, holder, depth + 1);
                    else if (depth < 6 && v is IList list && !(v is Object))
                        foreach (object e in list)
                            if (e != null && Cloner.IsGameSerializableClass(e.GetType())) FillFields(e, holder, depth + 1);
                }
            }
        }

        static object MakeBlank(Type type, string name, Func<GameObject> holder, int depth)
        {
            // Strings, arrays, lists and UnityEvents get empty values, close to what Unity's
            // deserializer leaves; nested serializable classes are built only while depth is under
            // six, where Unity's serializer allows ten levels.
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (Cloner.IsGameSerializableClass(type) && depth < 6)
            {
                object o = Activator.CreateInstance(type, true);
                FillFields(o, holder, depth + 1);
                return o;
            }
            if (!typeof(Object).IsAssignableFrom(type) || !Cloner.IsStandIn(type) || type.IsAbstract) return null;
            if (type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string ns = type.Namespace ?? "";
                bool ui = type == typeof(RectTransform) || ns.StartsWith("UnityEngine.UI") || ns.StartsWith("UnityEngine.EventSystems");
                GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                go.m_transform.SetParent(holder().m_transform, false);
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.m_transform;
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            try { Object o = (Object)Activator.CreateInstance(type, true); o.m_name = name; return o; }
            catch (Exception) { return null; }
        }
    }
}
