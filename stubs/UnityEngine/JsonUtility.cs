// Stand-in for UnityEngine's JsonUtility, handed on to Newtonsoft.Json with Unity's rules:
// only public and [SerializeField] fields (no properties, static or readonly fields), of
// primitive, enum, string, engine value, [Serializable] class/struct, array or List types;
// on writing, a null string is "", a null array or list is [] and a null object is written blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        /// <summary>
        /// Newtonsoft also reads a top-level array, list or primitive here, while Unity's
        /// JsonUtility supports only an object type at the top level.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && f.GetCustomAttribute<NonSerializedAttribute>() == null && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                            && Serializable(f.FieldType, true)));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new BlankForNull(p.ValueProvider, p.PropertyType);
                return p;
            }

            static bool Serializable(Type t, bool allowList)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (allowList && t.IsArray) return Serializable(t.GetElementType(), false);
                if (allowList && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
                if (t.IsValueType && t.Namespace == "UnityEngine") return true;
                return !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null
                    && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null);
            }
        }

        class BlankForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public BlankForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ??
                (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
        }
    }
}
