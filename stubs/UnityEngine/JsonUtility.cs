// Stand-in for Unity's JsonUtility: Unity's choice of fields (walked by reflection), the JSON itself by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? "" : Write(obj.GetType(), obj).ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)Read(typeof(T), JsonNode.Parse(json), null);
        }

        private static JsonNode Write(Type type, object value)
        {
            // A UnityEngine.Object is not followed.
            if (typeof(Object).IsAssignableFrom(type)) return new JsonObject();
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsPrimitive || type.IsEnum) return JsonSerializer.SerializeToNode(value, type);
            Type element = ElementType(type);
            if (element != null)
            {
                var array = new JsonArray();
                if (value != null)
                {
                    foreach (object item in (IList)value) array.Add(Write(element, item));
                }
                return array;
            }
            // A null field of a [Serializable] class is written as a fresh instance, as Unity does.
            value ??= Activator.CreateInstance(type, true);
            var node = new JsonObject();
            foreach (FieldInfo field in SerializedFields(type)) node[field.Name] = Write(field.FieldType, field.GetValue(value));
            return node;
        }

        private static object Read(Type type, JsonNode node, object existing)
        {
            // FromJson of a UnityEngine.Object type gives null here, whereas Unity refuses to
            // create such objects from JSON and throws.
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return node.Deserialize(type);
            Type element = ElementType(type);
            if (element != null)
            {
                JsonArray array = node.AsArray();
                IList list = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = Read(element, array[i], null);
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            // Fields missing from the JSON keep the constructor's values.
            object obj = existing ?? Activator.CreateInstance(type, true);
            JsonObject json = node.AsObject();
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (json[field.Name] is JsonNode value) field.SetValue(obj, Read(field.FieldType, value, field.GetValue(obj)));
            }
            return obj;
        }

        // Public or [SerializeField], not static/readonly/const/[NonSerialized], of a type Unity saves; base types' first.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (; type != null && type != typeof(object) && type != typeof(ValueType); type = type.BaseType)
            {
                var own = new List<FieldInfo>();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Object.IsSerialized(f) && CanSerialize(f.FieldType)) own.Add(f);
                }
                fields.InsertRange(0, own);
            }
            return fields;
        }

        private static bool CanSerialize(Type type)
        {
            Type element = ElementType(type);
            if (element != null) return CanSerialize(element);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (!type.IsGenericType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false));
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }
    }
}
