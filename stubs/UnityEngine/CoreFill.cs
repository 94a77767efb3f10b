// Stand-in for UnityEngine (engine core): what scene and prefab files would give (filling serialized fields), and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // Unity's [Serializable]/[NonSerialized] are read through these flags

namespace UnityEngine
{
    internal static class Fields
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngine(Type t) { return t.Assembly == engine; }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Unity's serialized fields (public or [SerializeField]; not static, readonly or [NonSerialized]), base classes first.
        internal static List<FieldInfo> Serialized(Type type)
        {
            List<FieldInfo> l;
            lock (cache)
            {
                if (cache.TryGetValue(type, out l)) return l;
                l = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    var own = new List<FieldInfo>();
                    foreach (FieldInfo f in t.GetFields(All)) if (IsSerialized(f)) own.Add(f);
                    l.InsertRange(0, own);
                }
                cache[type] = l;
                return l;
            }
        }

        // What a copy takes: serialized fields of game types; every field of engine types but the run-time-only ones.
        internal static bool Copied(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return IsEngine(f.DeclaringType) || IsSerialized(f);
        }

        // A [Serializable] class of the game or the stand-ins (not a Unity object, not a framework type).
        internal static bool IsDataClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || (t.Attributes & TypeAttributes.Serializable) == 0) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            string a = t.Assembly.GetName().Name;
            return t.Assembly != typeof(object).Assembly && !a.StartsWith("System") && !a.StartsWith("Microsoft") && !a.StartsWith("Newtonsoft");
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    internal static class Filler
    {
        const int MaxDepth = 8;

        sealed class Ctx
        {
            public GameObject root;  // null: plain data (no Unity objects are made)
            public SceneSpec spec;
            public readonly HashSet<object> filled = new HashSet<object>(ReferenceEqualityComparer.Instance);
        }

        // Fills every game component under root, including those the filling itself adds.
        internal static void FillTree(GameObject root, SceneSpec spec)
        {
            var ctx = new Ctx { root = root, spec = spec };
            bool more = true;
            while (more)
            {
                more = false;
                foreach (Component c in new List<Component>(root.Walk<Component>(true)))
                    if (!Fields.IsEngine(c.GetType()) && !ctx.filled.Contains(c)) { Fill(c, c.gameObject, ctx, 0); more = true; }
            }
        }

        // As Unity's serializer leaves loaded data: null lists and arrays empty, null [Serializable] members made.
        internal static void Defaults(object target)
        {
            if (target != null && !(target is string) && !target.GetType().IsValueType) Fill(target, null, new Ctx(), 0);
        }

        static bool Nullish(object v) { return v == null || (v is Object && ((Object)v).destroyed); }

        static string Lookup<T>(Ctx ctx, Type type, FieldInfo f, Dictionary<string, T> d, out T value)
        {
            value = default(T);
            if (ctx.spec == null) return null;
            string k1 = type.Name + "." + f.Name, k2 = f.DeclaringType.Name + "." + f.Name;
            if (d.TryGetValue(k1, out value)) return k1;
            if (d.TryGetValue(k2, out value)) return k2;
            return null;
        }

        static void Fill(object target, GameObject owner, Ctx ctx, int depth)
        {
            if (depth > MaxDepth || !ctx.filled.Add(target)) return;
            Type type = target.GetType();
            foreach (FieldInfo f in Fields.Serialized(type))
            {
                if (Fields.IsEngine(f.DeclaringType)) continue;
                // A reference hidden from the Inspector is not set in the scene file: the code sets it
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), true)) continue;
                object cur = f.GetValue(target);
                string prefab; int len;
                Lookup(ctx, type, f, ctx.spec == null ? null : ctx.spec.prefabs, out prefab);
                bool hasLen = Lookup(ctx, type, f, ctx.spec == null ? null : ctx.spec.lengths, out len) != null;
                Type et = Fields.ElementType(f.FieldType);
                if (et != null)
                {
                    if (cur != null && !(hasLen && ((ICollection)cur).Count == 0)) continue;
                    int n = hasLen ? len : 0;
                    IList list = f.FieldType.IsArray ? (IList)Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(f.FieldType);
                    for (int i = 0; i < n; i++)
                    {
                        object v = Make(et, f.Name + i, owner, ctx, depth, prefab, true);
                        if (v == null && et.IsValueType) v = Activator.CreateInstance(et);
                        if (f.FieldType.IsArray) list[i] = v; else list.Add(v);
                    }
                    f.SetValue(target, list);
                    continue;
                }
                if (!Nullish(cur)) { if (Fields.IsDataClass(cur.GetType())) Fill(cur, owner, ctx, depth + 1); continue; }
                object made = Make(f.FieldType, f.Name, owner, ctx, depth, prefab, false);
                if (made != null) f.SetValue(target, made);
            }
        }

        // The owner's child of that name that the scene table added, else a new one.
        static GameObject NewChild(GameObject owner, string name)
        {
            Transform given = owner.transform.Find(name);
            if (given != null) return given.gameObject;
            var go = new GameObject(name);
            go.transform.SetParentRaw(owner.transform);
            return go;
        }

        static object Make(Type t, string name, GameObject owner, Ctx ctx, int depth, string prefab, bool element)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (ctx.root == null) return null;
                if (prefab != null) return Resources.Load(prefab, t);
                if (typeof(Component).IsAssignableFrom(t))
                {
                    if (!Fields.IsEngine(t))
                    {
                        if (!element)
                            foreach (Component c in ctx.root.Walk<Component>(true)) if (t.IsInstanceOfType(c)) return c;
                        if (t.IsAbstract) return null;
                        Component nc = NewChild(owner, name).AddComponent(t);
                        Fill(nc, nc.gameObject, ctx, depth + 1);
                        return nc;
                    }
                    if (t.IsAbstract) return null;
                    GameObject ch = NewChild(owner, name);
                    return ch.GetComponent(t) ?? ch.AddComponent(t);
                }
                if (t == typeof(GameObject)) return NewChild(owner, name);
                if (typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Object)) return null;
                var asset = (Object)Fields.New(t);
                asset.name = name;
                return asset;
            }
            if (t == typeof(string)) return element ? "" : null;
            if (depth < MaxDepth && Fields.IsDataClass(t))
            {
                object o = Fields.New(t);
                Fill(o, owner, ctx, depth + 1);
                return o;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("Instantiate was given no object to copy.");
            GameObject src = original as GameObject;
            if (ReferenceEquals(src, null) && original is Component) src = ((Component)original).gameObject;
            if (ReferenceEquals(src, null)) { Object o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            int templates = EngineCore.templateDepth;
            EngineCore.templateDepth = 0;
            EngineCore.suspend++;
            GameObject copy;
            try
            {
                copy = Node(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var p in new List<KeyValuePair<Object, Object>>(map))
                    if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
                if (!ReferenceEquals(parent, null)) copy.transform.SetParentRaw(parent);
                if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
            }
            finally { EngineCore.suspend--; EngineCore.templateDepth = templates; }
            EngineCore.RefreshTree(copy);
            return ReferenceEquals(original, src) ? copy : map[original];
        }

        static GameObject Node(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.activeFlag = src.activeFlag;
            if (src.transform.GetType() != typeof(Transform)) EngineCore.CreateComponent(go, src.transform.GetType());
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.comps.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = EngineCore.CreateComponent(go, c.GetType());
                if (c is Behaviour) ((Behaviour)nc).SetEnabledRaw(((Behaviour)c).enabled);
                map[c] = nc;
            }
            foreach (Transform k in src.transform.kids.ToArray())
                if (!k.destroyed) Node(k.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static readonly Type[] stops = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && Array.IndexOf(stops, t) < 0; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Fields.Copied(f)) f.SetValue(dst, Deep(f.GetValue(src), map, 0));
        }

        // Lists, arrays and [Serializable] objects are copied; Unity objects inside the copied tree point at their copies.
        static object Deep(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var uo = v as Object;
            if (!ReferenceEquals(uo, null)) { Object m; return map.TryGetValue(uo, out m) ? m : uo; }
            Type t = v.GetType();
            if (t.IsValueType || v is string || depth > 10) return v;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Deep(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(Deep(e, map, depth + 1));
                return l;
            }
            if (!Fields.IsDataClass(t)) return v;
            object n = Fields.New(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Fields.Copied(f)) f.SetValue(n, Deep(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
