// Stand-in for the Unity engine: JsonUtility, with the engine's serialization rules: the fields that
// are public or [SerializeField] (not static, const, readonly or [NonSerialized]) whose type is a
// primitive, enum, string, engine struct (Vector3, Color ...), [Serializable] class or struct, or an
// array or List<T> of these; no properties, no dictionaries. Null strings, lists and nested objects
// are written empty, as the engine does. The JSON itself is written by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                Serializer.Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            try
            {
                using (var r = new JsonTextReader(new StringReader(json)))
                    return (T)(Serializer.Deserialize(r, typeof(T)) ?? throw new ArgumentException("JSON parse error: The document is empty."));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Fields that refer to engine objects are skipped here, while Unity's JsonUtility
            // writes such a reference as its instance ID.
            if (typeof(Object).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool FieldType(Type t)
        {
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return e != null ? Serializable(e) : Serializable(t);
        }

        // Selects the fields the engine serializes, base class first.
        class FieldResolver : DefaultContractResolver
        {
            public FieldResolver() { IgnoreSerializableInterface = true; IgnoreSerializableAttribute = true; }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && !objectType.IsValueType)
                {
                    c.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var props = new List<JsonProperty>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !FieldType(f.FieldType)) continue;
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        p.ValueProvider = new EmptyForNull(f);
                        props.Add(p);
                    }
                return props;
            }
        }

        // The engine has no nulls in serialized data: a null string, list, array or object is written empty.
        class EmptyForNull : IValueProvider
        {
            readonly FieldInfo field;
            public EmptyForNull(FieldInfo field) { this.field = field; }
            public void SetValue(object target, object value) => field.SetValue(target, value);
            public object GetValue(object target)
            {
                object v = field.GetValue(target);
                if (v != null) return v;
                Type t = field.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            }
        }
    }
}
