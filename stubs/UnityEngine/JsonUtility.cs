// Stand-in for UnityEngine.JsonUtility, keeping Unity's rules on Newtonsoft.Json: fields only (public or [SerializeField]), [Serializable] classes, no dictionaries, no top-level arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityContractResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = JToken.Parse(json);
            if (!(token is JObject)) throw new ArgumentException("JSON must represent an object type.");
            return token.ToObject(type, JsonSerializer.Create(settings));
        }

        class UnityContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Unlike Unity's serializer, no nesting depth limit of ten levels is applied to these
            /// fields, so deeply nested or self-referencing serializable classes go as deep as
            /// Newtonsoft.Json allows.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType)));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                // Unity writes no nulls: an empty string, or a default object.
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NotNull(p.ValueProvider, () => "");
                else if (p.PropertyType.IsClass && p.PropertyType.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType.GetConstructor(Type.EmptyTypes) != null)
                    p.ValueProvider = new NotNull(p.ValueProvider, () => Activator.CreateInstance(p.PropertyType));
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                var contract = base.CreateContract(objectType);
                if (contract is JsonObjectContract o && objectType.IsValueType) o.MemberSerialization = MemberSerialization.Fields;
                return contract;
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Namespace == "UnityEngine") return true;
                if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType()) && !t.GetElementType().IsArray;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
                if (typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
                return (t.IsClass || t.IsValueType) && t.IsSerializable;
            }
        }

        class NotNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Func<object> empty;
            public NotNull(IValueProvider inner, Func<object> empty) { this.inner = inner; this.empty = empty; }
            public object GetValue(object target) => inner.GetValue(target) ?? empty();
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
    }
}
