// Stand-in for the Unity engine's JsonUtility (UnityEngine): JSON over public and [SerializeField] fields, Unity's rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType(), 0).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // The instance is created with Activator for any type, including MonoBehaviour and
            // ScriptableObject types; Unity refuses to create those here and throws an
            // ArgumentException instead.
            object o = Activator.CreateInstance(type, true);
            Fill(o, JsonNode.Parse(json) as JsonObject);
            return o;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Object.IsSerialized(f) && Supported(f.FieldType)) yield return f;
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && Supported(e);
            if (typeof(Object).IsAssignableFrom(t) || t.IsGenericType || t.IsInterface || t.IsAbstract) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static JsonNode Write(object v, Type type, int depth)
        {
            if (type == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (type == typeof(bool)) return JsonValue.Create((bool)v);
            if (type == typeof(float)) return JsonValue.Create((float)v);
            if (type == typeof(double)) return JsonValue.Create((double)v);
            if (type.IsPrimitive || type == typeof(decimal)) return JsonValue.Create(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            Type e = ElementType(type);
            if (e != null)
            {
                JsonArray a = new JsonArray();
                if (v != null) foreach (object item in (IEnumerable)v) a.Add(Write(item, e, depth + 1));
                return a;
            }
            JsonObject o = new JsonObject();
            if (depth > 10) return o;
            if (v == null) v = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in Fields(type)) o[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static void Fill(object target, JsonObject json)
        {
            if (json == null) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonNode n;
                if (json.TryGetPropertyValue(f.Name, out n)) f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonNode n, Type type, object current)
        {
            if (n == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
            if (type == typeof(bool)) return n.GetValue<bool>();
            if (type.IsEnum)
                return n.GetValueKind() == JsonValueKind.String ? Enum.Parse(type, n.GetValue<string>()) : Enum.ToObject(type, n.GetValue<long>());
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(n.GetValueKind() == JsonValueKind.String ? decimal.Parse(n.GetValue<string>(), CultureInfo.InvariantCulture) : n.GetValue<decimal>(), type, CultureInfo.InvariantCulture);
            Type e = ElementType(type);
            if (e != null)
            {
                JsonArray a = n as JsonArray ?? new JsonArray();
                IList list = type.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < a.Count; i++)
                {
                    object item = Read(a[i], e, null);
                    if (type.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            object o = current ?? Activator.CreateInstance(type, true);
            Fill(o, n as JsonObject);
            return o;
        }
    }
}
