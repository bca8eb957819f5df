// Stands in for the Unity engine: PlayerPrefs and the device id kept in the run's data folder, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Only ints and strings are kept here; Unity's PlayerPrefs also has floats, a GetInt without a
    /// default, HasKey, DeleteKey and DeleteAll.
    /// </summary>
    public static class PlayerPrefs
    {
        static string loadedFolder;
        static JsonObject prefs;

        // Loads the file of the current data folder the first time, and again when the folder changes.
        static JsonObject Prefs
        {
            get
            {
                string folder = Engine.DataFolder;
                if (prefs == null || loadedFolder != folder)
                {
                    loadedFolder = folder;
                    string path = Path.Combine(folder, "PlayerPrefs.json");
                    prefs = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
                    prefs = prefs ?? new JsonObject();
                }
                return prefs;
            }
        }

        /// <summary>
        /// Unity writes prefs to disk only on Save or at quit; here every set rewrites the whole
        /// PlayerPrefs.json of the data folder at once, so a change is on disk even if the run
        /// stops without quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue)
        {
            JsonNode node;
            int value;
            return Prefs.TryGetPropertyValue(key, out node) && node is JsonValue v && v.GetValueKind() == JsonValueKind.Number && v.TryGetValue(out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value ?? "";
            Save();
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            JsonNode node;
            string value;
            return Prefs.TryGetPropertyValue(key, out node) && node is JsonValue v && v.TryGetValue(out value) ? value : defaultValue;
        }

        public static void Save()
        {
            var data = Prefs;
            Directory.CreateDirectory(loadedFolder);
            File.WriteAllText(Path.Combine(loadedFolder, "PlayerPrefs.json"), data.ToJsonString());
        }
    }

    public static class SystemInfo
    {
        static string idFolder;
        static string id;

        // A GUID made once per data folder and kept there.
        public static string deviceUniqueIdentifier
        {
            // Unity gives an identifier tied to the device; here it is a random GUID of 32 hex
            // digits kept in a device_id file. A new data folder gets a new id, and an empty file
            // is replaced by a new one.
            get
            {
                string folder = Engine.DataFolder;
                if (id == null || idFolder != folder)
                {
                    string path = Path.Combine(folder, "device_id");
                    id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                    if (id.Length == 0)
                    {
                        id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(folder);
                        File.WriteAllText(path, id);
                    }
                    idFolder = folder;
                }
                return id;
            }
        }
    }

    // Unity's rules: public and [SerializeField] instance fields (not readonly, not [NonSerialized]) of primitive,
    // string, enum (as its number), [Serializable] class or struct types, and one-dimensional arrays or List<T> of
    // those; no properties, dictionaries or nested collections. Null strings, arrays and objects are written empty.
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity also has ToJson with a prettyPrint flag, FromJson taking a Type, and
        /// FromJsonOverwrite; this stub has only these two calls.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj.GetType(), obj, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (node == null)
            {
                return default(T);
            }
            if (!(node is JsonObject))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object result = New(typeof(T));
            ReadObject((JsonObject)node, typeof(T), result);
            return (T)result;
        }

        static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                if (t.BaseType != null && t.BaseType != typeof(object) && t.BaseType != typeof(ValueType))
                {
                    list.AddRange(Fields(t.BaseType));
                }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Supported(f.FieldType, true))
                    {
                        list.Add(f);
                    }
                }
                return list.ToArray();
            });
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t, bool collectionAllowed)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var e = ElementType(t);
                return collectionAllowed && e != null && Supported(e, false);
            }
            // Fields that hold engine objects are left out entirely here, while Unity writes such
            // references as an instance id.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        static object New(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void WriteObject(Utf8JsonWriter w, Type type, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                obj = obj ?? New(type);
                foreach (var f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                string s = double.IsFinite(d) ? (t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture)) : "0";
                w.WriteRawValue(s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s);
            }
            else if (t == typeof(ulong))
            {
                w.WriteNumberValue((ulong)v);
            }
            else if (t.IsPrimitive || t.IsEnum)
            {
                w.WriteNumberValue(t == typeof(char) ? (char)v : Convert.ToInt64(v));
            }
            else if (ElementType(t) != null)
            {
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (var item in (IEnumerable)v)
                    {
                        WriteValue(w, ElementType(t), item, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, t, v, depth);
            }
        }

        static void ReadObject(JsonObject json, Type type, object target)
        {
            foreach (var f in Fields(type))
            {
                JsonNode node;
                object value;
                if (json.TryGetPropertyValue(f.Name, out node) && Read(node, f.FieldType, f.GetValue(target), out value))
                {
                    f.SetValue(target, value);
                }
            }
        }

        // False when the JSON value does not fit the field, which then keeps its value.
        static bool Read(JsonNode node, Type t, object current, out object value)
        {
            value = null;
            var json = node as JsonValue;
            var kind = json == null ? JsonValueKind.Undefined : json.GetValueKind();
            if (t == typeof(string))
            {
                value = kind == JsonValueKind.String ? json.GetValue<string>() : null;
                return value != null;
            }
            if (t == typeof(bool))
            {
                value = kind == JsonValueKind.True;
                return kind == JsonValueKind.True || kind == JsonValueKind.False;
            }
            if (t.IsPrimitive || t.IsEnum)
            {
                if (kind != JsonValueKind.Number)
                {
                    return false;
                }
                try
                {
                    long l;
                    ulong u;
                    double d = json.GetValue<double>();
                    if (t == typeof(float) || t == typeof(double))
                    {
                        value = Convert.ChangeType(d, t);
                    }
                    else if (t == typeof(ulong) && json.TryGetValue(out u))
                    {
                        value = u;
                    }
                    else
                    {
                        l = json.TryGetValue(out l) ? l : (long)d;
                        value = t.IsEnum ? Enum.ToObject(t, l) : Convert.ChangeType(l, t);
                    }
                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            var element = ElementType(t);
            if (element != null)
            {
                var array = node as JsonArray;
                if (array == null)
                {
                    return false;
                }
                var items = Array.CreateInstance(element, array.Count);
                for (int i = 0; i < array.Count; i++)
                {
                    object item;
                    items.SetValue(Read(array[i], element, null, out item) ? item : element == typeof(string) ? "" : New(element), i);
                }
                value = t.IsArray ? items : Activator.CreateInstance(t, items);
                return true;
            }
            var obj = node as JsonObject;
            if (obj == null)
            {
                return false;
            }
            value = current ?? New(t);
            ReadObject(obj, t, value);
            return true;
        }
    }
}
