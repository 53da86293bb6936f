// Stand-in for Unity's serializer: the defaults a scene would hold for serialized fields, the
// field copy Instantiate makes, and JsonUtility (public and [SerializeField] fields only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Serialized fields of a type, base classes first, up to the engine's own types.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            // Backing fields of auto-properties are left out even when marked [field:
            // SerializeField]. Unity does serialize those fields.
            return chain.SelectMany(t => t.GetFields(Fields)).Where(f =>
                !f.IsStatic && !f.IsInitOnly && !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && !f.Name.Contains('<') &&
                (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType));
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        internal static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsArray || IsList(t)) && Element(t) is Type e && !e.IsArray && !IsList(e) && Serializable(e) ||
            !t.IsArray && !IsList(t) && t.IsDefined(typeof(SerializableAttribute)) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(DateTime) && !t.IsGenericTypeDefinition && t.Namespace != "System";

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>What a scene holds for a null serialized field: "" , an empty list or array, a new instance.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) { if (!f.FieldType.IsValueType && !typeof(Object).IsAssignableFrom(f.FieldType) && Element(f.FieldType) == null && f.FieldType != typeof(string)) ApplyDefaults(f.GetValue(target), depth + 1); continue; }
                var value = Default(f.FieldType, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth >= 7) return null;
            var value = New(t);
            ApplyDefaults(value, depth + 1);
            return value;
        }

        /// <summary>Copies serialized fields for Instantiate, deep-copying data and remapping references inside the clone.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, DeepCopy(f.GetValue(from), map, 0));
        }

        static object DeepCopy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(DeepCopy(a.GetValue(i), map, depth), i);
                    return array;
                case IList list when IsList(value.GetType()):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(DeepCopy(item, map, depth));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 7) return value;
            var result = type.IsValueType ? value : New(type);
            foreach (var f in SerializedFields(type)) f.SetValue(result, DeepCopy(f.GetValue(value), map, depth + 1));
            return result;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                Write(writer, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object value, int depth)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
                case char c: w.WriteNumberValue(c); return;
                // Every object reference is written with instanceID 0. Unity writes the real
                // instance ID of the referenced object.
                case Object: w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); return;
                case IList list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item, depth + 1);
                    w.WriteEndArray();
                    return;
            }
            if (value.GetType().IsPrimitive) { w.WriteNumberValue(Convert.ToDecimal(value)); return; }
            w.WriteStartObject();
            if (depth <= 10)
                foreach (var f in Serializer.SerializedFields(value.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value), depth + 1);
                }
            w.WriteEndObject();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return Read(doc.RootElement, type, 0);
        }

        static void Fill(JsonElement e, object target, int depth)
        {
            foreach (var f in Serializer.SerializedFields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var v) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Read(v, f.FieldType, depth + 1));
        }

        static object Read(JsonElement e, Type t, int depth)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : Activator.CreateInstance(t);
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsPrimitive)
                return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), t)
                    : e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? Convert.ChangeType(d, t)
                    : Activator.CreateInstance(t);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(i => Read(i, elementType, depth + 1)).ToList() : new List<object>();
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t) || !Serializer.Serializable(t) || depth > 10) return null;
            var value = Serializer.New(t);
            if (e.ValueKind == JsonValueKind.Object) Fill(e, value, depth);
            if (!t.IsValueType) Serializer.ApplyDefaults(value, depth);
            return value;
        }
    }
}
