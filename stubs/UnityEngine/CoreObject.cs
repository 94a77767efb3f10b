// Stand-in for UnityEngine (engine core): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return id; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.id = ++lastId; o.destroyed = false; return o; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }

        // Removed at the end of the frame.
        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) EngineCore.pendingDestroy.Add(obj); }
        public static void Destroy(Object obj, float t) { if (t <= 0) Destroy(obj); else Player.Later(Math.Max(1, (int)Math.Round(t * 60)), () => Destroy(obj)); }
        public static void DestroyImmediate(Object obj) { EngineCore.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (ReferenceEquals(go, null) || go.template) return;
            EngineCore.SetScene(go.transform.root.gameObject, EngineCore.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object { foreach (T t in EngineCore.FindAll<T>()) return t; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return EngineCore.FindAll<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tf;
        internal bool activeFlag = true, template;
        internal string sceneName;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineCore.Register(this);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tf; } }
        public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
        public int layer { get; set; }
        public Scene scene { get { return new Scene(sceneName); } }
        public bool activeSelf { get { return activeFlag; } }
        // Active itself and through all its parents.
        public bool activeInHierarchy
        {
            get { for (Transform t = tf; !ReferenceEquals(t, null); t = t.parentT) if (!t.gameObject.activeFlag) return false; return true; }
        }
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineCore.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return EngineCore.AddComponent(this, type); }

        public T GetComponent<T>() { foreach (Component c in comps) if (!c.destroyed && c is T) return (T)(object)c; return default(T); }
        public Component GetComponent(Type type) { foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (!c.destroyed && c is T) l.Add((T)(object)c); return l.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (T t in Walk<T>(includeInactive)) return t; return default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return new List<T>(Walk<T>(includeInactive)).ToArray(); }

        // Depth first over this object and its children; inactive objects are skipped unless asked for.
        internal IEnumerable<T> Walk<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in comps.ToArray()) if (!c.destroyed && c is T) yield return (T)(object)c;
            foreach (Transform k in tf.kids.ToArray())
                foreach (T t in k.gameObject.Walk<T>(includeInactive)) yield return t;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineCore.LiveObjects()) if (g.tagName == tag && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        // AddComponent sets this just before the constructor runs, so game constructors already see their object.
        [ThreadStatic] internal static GameObject pendingOwner;
        GameObject owner;

        public Component() { owner = pendingOwner; pendingOwner = null; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return ReferenceEquals(owner, null) ? null : owner.tf; } }
        public override string name
        {
            get { return ReferenceEquals(owner, null) ? base.name : owner.name; }
            set { if (ReferenceEquals(owner, null)) base.name = value; else owner.name = value; }
        }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; var mb = this as MonoBehaviour; if (!ReferenceEquals(mb, null)) EngineCore.Refresh(mb); }
        }
        internal void SetEnabledRaw(bool v) { on = v; }
    }

    // Declares none of the messages (Awake, Start, Update, OnEnable, OnDisable...): they are found by reflection.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    public class ScriptableObject : Object
    {
    }
}
