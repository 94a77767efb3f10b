// Stand-in for UnityEngine.JsonUtility: Newtonsoft.Json over Unity's serialized fields (public or [SerializeField]; no properties), enums as numbers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { object o = FromJson(json, typeof(T)); return o == null ? default(T) : (T)o; }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = JsonConvert.DeserializeObject(json, type, UnityJson.Settings);
            Filler.Defaults(o);
            return o;
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        // As in Unity, only objects are written: a string, a number or null gives "{}" / "".
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsEnum) return "{}";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityJson.Settings);
        }
    }

    internal static class UnityJson
    {
        internal static readonly JsonSerializerSettings Settings = Make(false);

        internal static JsonSerializerSettings Make(bool assets)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver { EngineProperties = assets },
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };
        }
    }

    // Fields only, as Unity's serializer; for resource files, also the settable properties of the engine's own types (Text.text, CircleCollider2D.radius).
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        public bool EngineProperties;

        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var l = new List<MemberInfo>(Fields.Serialized(type));
            if (EngineProperties && Fields.IsEngine(type) && typeof(Component).IsAssignableFrom(type))
                foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && Fields.IsEngine(p.DeclaringType)) l.Add(p);
            return l;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Ignored = false; p.Readable = true; p.Writable = true;
            if (p.PropertyType == typeof(string)) p.ValueProvider = new NullStringProvider(p.ValueProvider);
            return p;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            // Unity objects (a Transform is enumerable) are read and written by their fields.
            if (typeof(Object).IsAssignableFrom(objectType)) return CreateObjectContract(objectType);
            return base.CreateContract(objectType);
        }
    }

    // Unity writes a null string as "".
    internal sealed class NullStringProvider : IValueProvider
    {
        readonly IValueProvider inner;
        public NullStringProvider(IValueProvider inner) { this.inner = inner; }
        public object GetValue(object target) { return inner.GetValue(target) ?? ""; }
        public void SetValue(object target, object value) { inner.SetValue(target, value); }
    }
}
