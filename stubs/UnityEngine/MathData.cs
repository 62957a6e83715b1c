// Stand-in for UnityEngine's PlayerPrefs and JsonUtility (the engine is not here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Kept in the JSON file that GAME_PREFS names; read on first use, written by Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string file => Environment.GetEnvironmentVariable("GAME_PREFS") ?? "PlayerPrefs.json";

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(file))
                        foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                            prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        /// <summary>
        /// Nothing reaches the file until Save is called; Unity also writes the prefs when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
    }

    // Public fields and [SerializeField] fields; nested types must be [Serializable]; arrays and
    // List<T>; enums as numbers; null strings, lists and objects are written empty.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return (T)Read(doc.RootElement, typeof(T));
            }
        }

        public static string ToJson(object obj)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// GetFields does not return private fields declared in a base class, so a base class's
        /// private [SerializeField] fields are skipped; Unity serializes them.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serialized(f.FieldType));

        static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (v is bool b) w.WriteBooleanValue(b);
            else if (v is float f) w.WriteNumberValue(f);
            else if (v is double d) w.WriteNumberValue(d);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(IList).IsAssignableFrom(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IList)v) Write(w, item, Element(t));
                w.WriteEndArray();
            }
            else
            {
                v = v ?? Activator.CreateInstance(t, true);
                w.WriteStartObject();
                foreach (FieldInfo field in Fields(t))
                {
                    w.WritePropertyName(field.Name);
                    Write(w, field.GetValue(v), field.FieldType);
                }
                w.WriteEndObject();
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (typeof(IList).IsAssignableFrom(t))
            {
                object[] items = e.EnumerateArray().Select(x => Read(x, Element(t))).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(Element(t), items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            object v = Activator.CreateInstance(t, true);
            foreach (FieldInfo field in Fields(t))
                if (e.TryGetProperty(field.Name, out JsonElement p) && p.ValueKind != JsonValueKind.Null)
                    field.SetValue(v, Read(p, field.FieldType));
            return v;
        }
    }
}
