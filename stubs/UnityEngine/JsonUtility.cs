// Stand-in for Unity's JsonUtility (engine not rebuilt): System.Text.Json over public fields ([NonSerialized] and properties left out).
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Compact = Make(false);
        static readonly JsonSerializerOptions Pretty = Make(true);

        static JsonSerializerOptions Make(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                // Dictionaries and other non-object kinds keep System.Text.Json's handling, so a
                // Dictionary field is written and read, which Unity's JsonUtility skips.
                if (info.Kind != JsonTypeInfoKind.Object)
                    return;
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                {
                    object member = info.Properties[i].AttributeProvider;
                    if (member is PropertyInfo || (member is FieldInfo f && (f.Attributes & FieldAttributes.NotSerialized) != 0))
                        info.Properties.RemoveAt(i);
                    else if (info.Properties[i].PropertyType is Type t && t.IsClass && !t.IsArray && !t.IsGenericType && t != typeof(string)
                        && t.IsSerializable && !typeof(Object).IsAssignableFrom(t))
                    {
                        // As Unity: a null [Serializable] class field is written as a default instance.
                        Func<object, object> get = info.Properties[i].Get;
                        info.Properties[i].Get = o => get(o) ?? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                    }
                }
            });
            // IncludeFields adds public fields only, so private [SerializeField] fields are left
            // out, unlike Unity.
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                TypeInfoResolver = resolver,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
            };
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);

        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, Compact);
    }
}
