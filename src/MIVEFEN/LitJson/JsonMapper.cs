/*
 * Converts between JSON text and .NET objects by reflection. Reading parses with System.Text.Json
 * and walks the element tree; writing drives a JsonWriter. Both directions share per-type member
 * tables, built once by GetMetadata and cached under a lock. These tables hold each public or
 * JsonInclude-marked field and property under its JSON name, with alias and ignore settings taken
 * from attributes. Typed reads create the requested type and convert each leaf, while reads into
 * object or JsonData yield plain dictionaries, lists, strings, numbers and booleans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace MIVEFEN.LitJson
{
    public static class JsonMapper
    {
        /// <summary>
        /// Member tables keyed by type. Entries are never removed, and every access goes through
        /// the lock in GetMetadata.
        /// </summary>
        private static readonly Dictionary<Type, ObjectMetadata> metadataCache = new Dictionary<Type, ObjectMetadata>();

        public static T ToObject<T>(string json)
        {
            // Null, empty or whitespace-only input gives default(T), which is null for reference
            // types and zero for numbers. Other invalid JSON makes Parse throw.
            if (string.IsNullOrWhiteSpace(json))
                return default(T);

            // The document is disposed after reading. ReadValue copies strings and numbers out
            // before that, so the result does not depend on the document.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return (T)ReadValue(document.RootElement, typeof(T));
            }
        }

        public static string ToJson(object obj)
        {
            JsonWriter writer = new JsonWriter();
            ToJson(obj, writer);
            return writer.ToString();
        }

        public static void ToJson(object obj, JsonWriter writer)
        {
            WriteValue(obj, writer);
        }

        private static ObjectMetadata GetMetadata(Type type)
        {
            lock (metadataCache)
            {
                ObjectMetadata data;
                if (metadataCache.TryGetValue(type, out data))
                    return data;

                data = new ObjectMetadata();
                data.Properties = new Dictionary<string, PropertyMetadata>();
                // Any IDictionary is filled by key. For a generic one, the second type argument
                // types the values (int for Dictionary<string,int>); a non-generic one leaves
                // ElementType null.
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    data.IsDictionary = true;
                    if (type.IsGenericType)
                        data.ElementType = type.GetGenericArguments()[1];
                }
                else
                {
                    // Non-public members are listed as well so that JsonInclude can opt them in;
                    // AddMember drops the rest.
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    foreach (FieldInfo field in type.GetFields(flags))
                        AddMember(data, field, true, field.FieldType, field.IsPublic);
                    foreach (PropertyInfo property in type.GetProperties(flags))
                    {
                        // Indexers are skipped. A property counts as public only when it has a
                        // public getter.
                        if (property.GetIndexParameters().Length == 0)
                            AddMember(data, property, false, property.PropertyType, property.GetGetMethod() != null);
                    }
                }
                metadataCache[type] = data;
                return data;
            }
        }

        /// <summary>
        /// Builds one member entry and registers it under every name it may appear with in JSON.
        /// Fields are added before properties, so a property with the same JSON name replaces a
        /// field's entry.
        /// </summary>
        private static void AddMember(ObjectMetadata data, MemberInfo info, bool isField, Type type, bool isPublic)
        {
            PropertyMetadata member = new PropertyMetadata();
            member.Info = info;
            member.IsField = isField;
            member.Type = type;
            member.Include = info.IsDefined(typeof(JsonIncludeAttribute), true);
            // Members that are neither public nor JsonInclude-marked get no entry, so they are
            // neither read nor written.
            if (!isPublic && !member.Include)
                return;

            JsonIgnoreAttribute ignore = info.GetCustomAttribute<JsonIgnoreAttribute>(true);
            if (ignore != null)
                member.Ignore = ignore.Usage;

            JsonAliasAttribute alias = info.GetCustomAttribute<JsonAliasAttribute>(true);
            if (alias != null)
            {
                member.Alias = alias.Alias;
                // With an alias, the member is found under the alias, and also under its own name
                // when AcceptOriginalName is set. Both keys point to the same entry, and
                // WriteValue uses that to write it only once.
                data.Properties[alias.Alias] = member;
                if (alias.AcceptOriginalName)
                    data.Properties[info.Name] = member;
            }
            else
            {
                data.Properties[info.Name] = member;
            }
        }

        private static object ReadValue(JsonElement element, Type type)
        {
            // A Nullable<T> target is read as T; JSON null still returns null below.
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;

            // Asking for object or JsonData skips typing and returns the raw tree of dictionaries,
            // lists and primitives.
            if (type == typeof(object))
                return ReadUntyped(element);
            if (type == typeof(JsonData))
                return new JsonData(ReadUntyped(element));

            switch (element.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    // Booleans are converted to the target type, so true read into an int gives 1.
                    return Convert.ChangeType(element.GetBoolean(), type, CultureInfo.InvariantCulture);
                case JsonValueKind.String:
                    string text = element.GetString();
                    // DateTime expects a round-trip format such as the one WriteValue emits. Enum
                    // names are matched case-sensitively.
                    if (type == typeof(DateTime))
                        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    if (type.IsEnum)
                        return Enum.Parse(type, text);
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                case JsonValueKind.Number:
                    long integer;
                    // A whole number that fits in a long converts from the long, for example 42
                    // into an int field. Anything else goes through double, and Convert rounds to
                    // even, so 2.5 into an int gives 2 and 3.5 gives 4.
                    bool isInteger = element.TryGetInt64(out integer);
                    if (type.IsEnum)
                        return Enum.ToObject(type, integer);
                    return Convert.ChangeType(isInteger ? (object)integer : element.GetDouble(), type, CultureInfo.InvariantCulture);
                case JsonValueKind.Array:
                    return ReadArray(element, type);
                default:
                    return ReadObject(element, type);
            }
        }

        private static object ReadArray(JsonElement element, Type type)
        {
            // An array collects into a temporary List of its element type and is copied into an
            // array of exact length at the end. Other targets must be IList types that Activator
            // can construct; a non-generic one gets untyped elements.
            Type elementType = type.IsArray ? type.GetElementType()
                : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            IList list = type.IsArray
                ? (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType))
                : (IList)Activator.CreateInstance(type);

            foreach (JsonElement item in element.EnumerateArray())
                list.Add(ReadValue(item, elementType));

            if (!type.IsArray)
                return list;

            Array array = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        private static object ReadObject(JsonElement element, Type type)
        {
            ObjectMetadata data = GetMetadata(type);
            // The true argument allows a non-public parameterless constructor to be used.
            object result = Activator.CreateInstance(type, true);

            foreach (JsonProperty property in element.EnumerateObject())
            {
                // A dictionary target takes every JSON property as a key and ignores member
                // metadata.
                if (data.IsDictionary)
                {
                    ((IDictionary)result)[property.Name] = ReadValue(property.Value, data.ElementType);
                    continue;
                }

                PropertyMetadata member;
                // Unknown names, and members ignored on reading, are skipped without error.
                if (!data.Properties.TryGetValue(property.Name, out member) || (member.Ignore & JsonIgnoreWhen.Deserializing) != 0)
                    continue;

                object value = ReadValue(property.Value, member.Type);
                // Properties without a setter are skipped; fields are set by reflection.
                if (member.IsField)
                    ((FieldInfo)member.Info).SetValue(result, value);
                else if (((PropertyInfo)member.Info).CanWrite)
                    ((PropertyInfo)member.Info).SetValue(result, value);
            }
            return result;
        }

        /// <summary>
        /// Builds plain containers. Objects become Dictionary&lt;string, object&gt; and arrays
        /// become List&lt;object&gt;. Numbers take the narrowest of int, long or double: 5 gives
        /// int, 5000000000 gives long and 1.5 gives double.
        /// </summary>
        private static object ReadUntyped(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dictionary[property.Name] = ReadUntyped(property.Value);
                    return dictionary;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(ReadUntyped(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (element.TryGetInt32(out i))
                        return i;
                    if (element.TryGetInt64(out l))
                        return l;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void WriteValue(object obj, JsonWriter writer)
        {
            // Null is written as the literal null through the string overload.
            if (obj == null)
            {
                writer.Write((string)null);
                return;
            }

            // JsonData is unwrapped, so it writes exactly like its Value.
            JsonData jsonData = obj as JsonData;
            if (jsonData != null)
            {
                WriteValue(jsonData.Value, writer);
                return;
            }

            // These checks run in order. Strings and chars are quoted, and the writer escapes
            // them.
            if (obj is string || obj is char)
            {
                writer.Write(obj.ToString());
                return;
            }

            if (obj is bool)
            {
                writer.Write((bool)obj);
                return;
            }

            if (obj is DateTime)
            {
                // The round-trip "o" format is one that the DateTime branch of ReadValue parses
                // back.
                writer.Write(((DateTime)obj).ToString("o", CultureInfo.InvariantCulture));
                return;
            }

            if (obj is Enum)
            {
                // Enums are written as numbers, such as 2, while reading also accepts names.
                writer.WriteRaw(Convert.ToInt64(obj).ToString(CultureInfo.InvariantCulture));
                return;
            }

            if (obj.GetType().IsPrimitive || obj is decimal)
            {
                // Other primitives and decimal are written raw with the invariant culture, so 1.5
                // stays 1.5 under any locale.
                writer.WriteRaw(((IFormattable)obj).ToString(null, CultureInfo.InvariantCulture));
                return;
            }

            // Dictionaries become objects keyed by each key's ToString. This test must come before
            // the IEnumerable one, because dictionaries are enumerable too.
            IDictionary dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    WriteValue(entry.Value, writer);
                }
                writer.WriteObjectEnd();
                return;
            }

            IEnumerable list = obj as IEnumerable;
            if (list != null)
            {
                writer.WriteArrayStart();
                foreach (object item in list)
                    WriteValue(item, writer);
                writer.WriteArrayEnd();
                return;
            }

            // Any remaining object is written member by member from its metadata table.
            writer.WriteObjectStart();
            foreach (KeyValuePair<string, PropertyMetadata> pair in GetMetadata(obj.GetType()).Properties)
            {
                PropertyMetadata member = pair.Value;
                // An aliased member that also accepts its original name sits under two keys. Only
                // the key equal to its alias, or its name when it has none, is written, so it
                // appears once.
                if (pair.Key != (member.Alias ?? member.Info.Name) || (member.Ignore & JsonIgnoreWhen.Serializing) != 0)
                    continue;
                // Properties that cannot be read are skipped.
                if (!member.IsField && !((PropertyInfo)member.Info).CanRead)
                    continue;

                writer.WritePropertyName(pair.Key);
                WriteValue(member.IsField ? ((FieldInfo)member.Info).GetValue(obj) : ((PropertyInfo)member.Info).GetValue(obj), writer);
            }
            writer.WriteObjectEnd();
        }
    }
}
