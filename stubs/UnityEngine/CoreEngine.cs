// Stand-in for UnityEngine (engine core): the object registry, component creation, messages found by reflection, destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();          // live objects, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // live behaviours, creation order
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int suspend;       // > 0 while a scene or a copy is being built: no messages yet
        internal static int templateDepth; // > 0 while a prefab is being built: new objects are not live
        internal static bool inFrame;
        internal static string activeScene = "", buildingScene;

        internal static void Register(GameObject go)
        {
            if (templateDepth > 0) go.template = true;
            else { go.sceneName = buildingScene ?? activeScene; objects.Add(go); }
            CreateComponent(go, typeof(Transform));
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed) yield return g;
        }

        internal static List<T> FindAll<T>() where T : Object
        {
            var l = new List<T>();
            foreach (GameObject g in LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (g is T) l.Add((T)(Object)g);
                foreach (Component c in g.comps.ToArray()) if (!c.destroyed && c is T) l.Add((T)(Object)c);
            }
            return l;
        }

        internal static void SetScene(GameObject go, string scene)
        {
            go.sceneName = scene;
            foreach (Transform k in go.tf.kids) SetScene(k.gameObject, scene);
        }

        // Creates the component with its constructor (no required components, no messages).
        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("Not a component type: " + type);
            if (typeof(Transform).IsAssignableFrom(type) && !ReferenceEquals(go.tf, null))
            {
                if (type.IsInstanceOfType(go.tf)) return go.tf;
                return ReplaceTransform(go, type);
            }
            Component.pendingOwner = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { Component.pendingOwner = null; }
            go.comps.Add(c);
            if (c is Transform) go.tf = (Transform)c;
            if (!go.template && c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            return c;
        }

        // A RectTransform takes the place of the plain Transform, keeping its values, parent and children.
        static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.tf;
            Component.pendingOwner = go;
            Transform t;
            try { t = (Transform)Activator.CreateInstance(type, true); } finally { Component.pendingOwner = null; }
            t.CopyFrom(old);
            t.parentT = old.parentT;
            if (!ReferenceEquals(old.parentT, null)) old.parentT.kids[old.parentT.kids.IndexOf(old)] = t;
            t.kids = old.kids;
            foreach (Transform k in t.kids) k.parentT = t;
            go.comps[go.comps.IndexOf(old)] = t;
            go.tf = t;
            old.destroyed = true;
            return t;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (ReferenceEquals(go.GetComponent(rc.needed), null) && !rc.needed.IsAbstract) AddComponent(go, rc.needed);
            Component c = CreateComponent(go, type);
            var mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null)) Refresh(mb);
            return c;
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly string[] messageNames = { "Awake", "OnEnable", "OnDisable", "Start", "Update", "OnDestroy" };

        // The most derived parameterless method of that name, whatever its access.
        static MethodInfo Message(Type type, string name)
        {
            Dictionary<string, MethodInfo> d;
            if (!messageCache.TryGetValue(type, out d))
            {
                d = new Dictionary<string, MethodInfo>();
                foreach (string n in messageNames)
                    for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        MethodInfo m = t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        if (m != null) { d[n] = m; break; }
                    }
                messageCache[type] = d;
            }
            MethodInfo mi;
            return d.TryGetValue(name, out mi) ? mi : null;
        }

        internal static void Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Player.Log("exception: " + e.GetType().Name + ": " + e.Message);
            if (e.StackTrace == null) return;
            int n = 0;
            foreach (string line in e.StackTrace.Split('\n'))
            {
                string l = line.Trim();
                if (l.Length == 0 || l.StartsWith("at System.") || l.StartsWith("at InvokeStub_") || n++ >= 4) continue;
                Player.Log("  " + l);
            }
        }

        static bool Live(GameObject go) { return !ReferenceEquals(go, null) && !go.template && !go.destroyed; }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and its enabled flag.
        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (suspend > 0 || mb.destroyed || !Live(go)) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); if (mb.destroyed || go.destroyed) return; active = go.activeInHierarchy; }
            bool want = active && mb.awoken && mb.enabled;
            if (want && !mb.enableCalled) { mb.enableCalled = true; Send(mb, "OnEnable"); }
            else if (!want && mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
            if (!active) Coroutines.StopAll(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (suspend > 0 || !Live(go)) return;
            foreach (Component c in go.comps.ToArray()) { var mb = c as MonoBehaviour; if (!ReferenceEquals(mb, null)) Refresh(mb); }
            foreach (Transform k in go.tf.kids.ToArray()) RefreshTree(k.gameObject);
        }

        internal static void RefreshAll()
        {
            foreach (GameObject g in LiveObjects()) if (ReferenceEquals(g.tf.parentT, null)) RefreshTree(g);
        }

        // ---- frames ----
        internal static void StartAndUpdate()
        {
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
                if (!mb.started && mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Send(mb, "Start"); }
            foreach (MonoBehaviour mb in list)
                if (mb.started && mb.enableCalled && !mb.destroyed && !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "Update");
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            var go = o as GameObject;
            GameObject owner = !ReferenceEquals(go, null) ? go : o is Component ? ((Component)o).gameObject : null;
            if (!ReferenceEquals(owner, null) && owner.template) { Player.Log("not destroyed (part of a prefab asset): " + o.name); return; }
            if (!ReferenceEquals(go, null))
            {
                if (!ReferenceEquals(go.tf.parentT, null)) go.tf.parentT.kids.Remove(go.tf);
                go.tf.parentT = null;
                Teardown(go);
                return;
            }
            var c = o as Component;
            if (ReferenceEquals(c, null)) { o.destroyed = true; return; }
            if (c is Transform) { DestroyNow(c.gameObject); return; }
            var mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null)) Gone(mb);
            c.destroyed = true;
            c.gameObject.comps.Remove(c);
        }

        static void Teardown(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.comps.ToArray()) { var mb = c as MonoBehaviour; if (!ReferenceEquals(mb, null)) Gone(mb); }
            go.destroyed = true;
            foreach (Component c in go.comps) c.destroyed = true;
            foreach (Transform k in go.tf.kids.ToArray()) Teardown(k.gameObject);
        }

        static void Gone(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
            if (mb.awoken) Send(mb, "OnDestroy");
            Coroutines.StopAll(mb);
        }

        // Drops everything without messages (Player.Reset).
        internal static void Clear()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); Coroutines.all.Clear();
            suspend = 0; templateDepth = 0; inFrame = false; activeScene = ""; buildingScene = null;
        }
    }
}
