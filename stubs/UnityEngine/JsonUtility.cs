// Stand-in for UnityEngine.JsonUtility (not Unity): public and [SerializeField] fields, nested
// [Serializable] classes, arrays and lists; enums as numbers. Missing keys keep their defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        public static string ToJson(object obj, bool prettyPrint = false) {
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint })) Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        static object FromJson(string json, Type type) {
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        static void FromJsonOverwrite(string json, object obj) {
            using (JsonDocument doc = JsonDocument.Parse(json)) ReadFields(doc.RootElement, obj);
        }

        static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null));

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static void Write(Utf8JsonWriter w, object v, Type type) {
            if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (typeof(IList).IsAssignableFrom(type)) {
                w.WriteStartArray();
                if (v != null) foreach (object e in (IList)v) Write(w, e, ElementType(type));
                w.WriteEndArray();
            } else {
                w.WriteStartObject();
                v = v ?? Activator.CreateInstance(type, true);
                // Fields of a class type are written and read whether or not that type is marked
                // [Serializable], unlike Unity, which skips fields whose class lacks the
                // attribute.
                foreach (FieldInfo f in Fields(type)) {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v), f.FieldType);
                }
                w.WriteEndObject();
            }
        }

        static void ReadFields(JsonElement e, object obj) {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement p)) f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj)));
        }

        static object Read(JsonElement e, Type type, object current) {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? current : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(long)) return e.GetInt64();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(IList).IsAssignableFrom(type)) {
                Type et = ElementType(type);
                List<object> items = e.EnumerateArray().Select(x => Read(x, et, null)).ToList();
                if (type.IsArray) {
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object x in items) list.Add(x);
                return list;
            }
            object obj = current ?? Activator.CreateInstance(type, true);
            ReadFields(e, obj);
            return obj;
        }
    }
}
