// Stand-in for UnityEngine.Resources: assets from JSON files in "Resources/" beside the program, one shared instance per path.
//   path.json        a ScriptableObject: made with its constructor, then the JSON laid over its fields. Its type is "$type" (a simple
//                    type name) if given, else the type asked for if concrete, else the type named by the file name.
//   path.prefab.json a prefab: {"layer": "Block", "active": true, "tag": "...", "components": {"TypeName": {fields}}, "children": {"Name": {...}}}
//   Sprite, Texture, AudioClip... at any path: a blank asset named by the path.
// In these files a field holding a Unity object (asset, prefab, prefab component) holds its Resources path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static JsonSerializer serializer;

        static string File(string path) { return Path.Combine(AppContext.BaseDirectory, "Resources", path); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Prefab(path);
                if (ReferenceEquals(go, null) || type == typeof(GameObject)) return go;
                return go.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Asset(path, type);
            if (type == typeof(Object))
            {
                if (System.IO.File.Exists(File(path + ".prefab.json"))) return Prefab(path);
                return Asset(path, typeof(ScriptableObject));
            }
            string key = "blank|" + type.FullName + "|" + path;
            Object o;
            if (!cache.TryGetValue(key, out o))
            {
                Type t = type;
                if (t.IsAbstract) t = Array.Find(t.Assembly.GetTypes(), x => type.IsAssignableFrom(x) && !x.IsAbstract);
                if (t == null) return null;
                o = (Object)Fields.New(t);
                o.name = path;
                cache[key] = o;
            }
            return o;
        }

        // Not Unity API: forgets every loaded asset (Player.Reset).
        internal static void PlayerReset() { cache.Clear(); }

        static JsonSerializer Serializer()
        {
            if (serializer == null)
            {
                JsonSerializerSettings s = UnityJson.Make(true);
                s.Converters.Add(new PathConverter());
                serializer = JsonSerializer.Create(s);
            }
            return serializer;
        }

        // A simple type name over all loaded assemblies.
        internal static Type FindType(string name, Type baseType)
        {
            Type t;
            string key = baseType.Name + "|" + name;
            if (types.TryGetValue(key, out t)) return t;
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            assemblies.Sort((x, y) => (x == typeof(Object).Assembly).CompareTo(y == typeof(Object).Assembly)); // the game's own types first
            foreach (Assembly a in assemblies)
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type x in all)
                    if (x != null && x.Name == name && baseType.IsAssignableFrom(x) && !x.IsAbstract) { t = x; break; }
                if (t != null) break;
            }
            if (t != null) types[key] = t;
            return t;
        }

        static ScriptableObject Asset(string path, Type type)
        {
            Object cached;
            if (cache.TryGetValue("asset|" + path, out cached)) return type.IsInstanceOfType(cached) ? (ScriptableObject)cached : null;
            string file = File(path + ".json");
            if (!System.IO.File.Exists(file)) { Player.Log("resource not found: " + path); return null; }
            JObject json = JObject.Parse(System.IO.File.ReadAllText(file));
            Type t = null;
            JToken tn;
            if (json.TryGetValue("$type", out tn)) { json.Remove("$type"); t = FindType((string)tn, typeof(ScriptableObject)); }
            else if (!type.IsAbstract && type != typeof(ScriptableObject)) t = type;
            else t = FindType(Path.GetFileName(path), typeof(ScriptableObject));
            if (t == null || !type.IsAssignableFrom(t)) { Player.Log("resource type not found: " + path); return null; }
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = Path.GetFileName(path);
            cache["asset|" + path] = so;
            using (JsonReader r = json.CreateReader()) Serializer().Populate(r, so);
            Filler.Defaults(so);
            return type.IsInstanceOfType(so) ? so : null;
        }

        static GameObject Prefab(string path)
        {
            Object cached;
            if (cache.TryGetValue("prefab|" + path, out cached)) return (GameObject)cached;
            string file = File(path + ".prefab.json");
            if (!System.IO.File.Exists(file)) { Player.Log("resource not found: " + path); return null; }
            JObject json = JObject.Parse(System.IO.File.ReadAllText(file));
            EngineCore.templateDepth++;
            try
            {
                var fields = new List<KeyValuePair<Component, JObject>>();
                GameObject root = Node(Path.GetFileName(path), json, null, fields);
                cache["prefab|" + path] = root;
                foreach (var p in fields)
                    using (JsonReader r = p.Value.CreateReader()) Serializer().Populate(r, p.Key);
                Filler.FillTree(root, null);
                return root;
            }
            finally { EngineCore.templateDepth--; }
        }

        static GameObject Node(string name, JObject json, Transform parent, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject(name);
            if (!ReferenceEquals(parent, null)) go.transform.SetParentRaw(parent);
            JToken v;
            if (json.TryGetValue("layer", out v)) go.layer = v.Type == JTokenType.String ? LayerMask.NameToLayer((string)v) : (int)v;
            if (json.TryGetValue("tag", out v)) go.tag = (string)v;
            if (json.TryGetValue("active", out v)) go.activeFlag = (bool)v;
            if (json.TryGetValue("components", out v))
                foreach (JProperty p in ((JObject)v).Properties())
                {
                    Type t = FindType(p.Name, typeof(Component));
                    if (t == null) { Player.Log("component type not found: " + p.Name); continue; }
                    Component c = go.GetComponent(t);
                    if (ReferenceEquals(c, null) || c.GetType() != t) c = go.AddComponent(t);
                    if (p.Value is JObject) fields.Add(new KeyValuePair<Component, JObject>(c, (JObject)p.Value));
                }
            if (json.TryGetValue("children", out v))
                foreach (JProperty p in ((JObject)v).Properties())
                    Node(p.Name, p.Value as JObject ?? new JObject(), go.transform, fields);
            return go;
        }

        // A Unity-object field written as a Resources path.
        sealed class PathConverter : JsonConverter
        {
            public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s) { throw new NotSupportedException(); }
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                JToken tok = JToken.Load(reader);
                if (tok.Type == JTokenType.String) return Load((string)tok, t);
                return existing;
            }
        }
    }
}
