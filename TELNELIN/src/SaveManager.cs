/*
 * Stores typed values under string keys, keeping one parsed JsonObject per save-file path in
 * memory. GetFile reads a file from disk the first time it is touched, and every change rewrites
 * that whole file at once. Saving runs the value through Encode, which wraps anything other than
 * strings, bools, ints and null in a type tag. Loading reverses this with Decode, then Coerce
 * bends the result to the requested type. TypeName and FindType turn types into assembly-free
 * names and back, with resolved names cached. Every public method holds the lock on m_files, so
 * the file cache and the type cache are only touched under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

// The ISerializable records the game saves use the formatter-style API (SerializationInfo).
#pragma warning disable SYSLIB0050, SYSLIB0051

/// <summary>
/// Key/value saves, one JSON file per save-file name ("savefile", "des", "questSave", "UserPrefs")
/// under Application.persistentDataPath, each written whenever it changes. Strings, bools, ints and
/// null are stored as plain JSON; any other value as {"$t": type, "v": payload}, so it loads back as
/// the same type: numbers, enums, DateTime, arrays, lists, queues, dictionaries,
/// ISerializable records and plain serializable classes (by their public fields).
/// </summary>
public static class SaveManager
{
    private const string kDefaultFile = "savefile";
    private const string kTypeTag = "$t";

    // Save-file path -> its keys; a different persistentDataPath gives different stores.
    private static readonly Dictionary<string, JsonObject> m_files = new Dictionary<string, JsonObject>();
    /// <summary>
    /// Type name to resolved Type. Names that resolve to null are cached as well, so a failed
    /// lookup is not retried.
    /// </summary>
    private static readonly Dictionary<string, Type> m_types = new Dictionary<string, Type>();
    private static readonly JsonSerializerOptions m_format = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static bool HasData(string key, string file = null)
    {
        lock (m_files)
            return GetFile(file).ContainsKey(key);
    }

    public static void Save<T>(string key, T value, string file = null)
    {
        lock (m_files)
        {
            // Replaces any earlier value for the key, then writes the file at once; nothing waits
            // for WriteToDisk.
            GetFile(file)[key] = Encode(value);
            Write(PathOf(file));
        }
    }

    /// <summary>
    /// A missing key gives default(T).
    /// </summary>
    public static T Load<T>(string key, string file = null)
    {
        // For value types this is the zero value, e.g. false for bool or 0 for long.
        return LoadOrGetDefault<T>(key, default(T), file);
    }

    public static T LoadOrGetDefault<T>(string key, T defaultValue = default(T), string file = null)
    {
        JsonNode node;
        lock (m_files)
        {
            // Only a missing key returns defaultValue. A key stored as null decodes to null, which
            // Coerce turns into default(T) for value types.
            if (!GetFile(file).TryGetPropertyValue(key, out node))
                return defaultValue;
            // A value saved as int 5 and loaded as long decodes to int 5 and leaves Coerce as 5L,
            // so the cast succeeds.
            return (T)Coerce(Decode(node), typeof(T));
        }
    }

    public static void Delete(string key, string file = null)
    {
        lock (m_files)
        {
            // The file is rewritten only when the key existed.
            if (GetFile(file).Remove(key))
                Write(PathOf(file));
        }
    }

    /// <summary>
    /// Empties a save file.
    /// </summary>
    public static void Clear(string file)
    {
        lock (m_files)
        {
            // A file never loaded in this session is read first, then emptied and written as {}.
            GetFile(file).Clear();
            Write(PathOf(file));
        }
    }

    /// <summary>
    /// Writes every save file read or changed in this session.
    /// </summary>
    public static void WriteToDisk()
    {
        lock (m_files)
        {
            // Only files already cached are written; files never touched in this session stay as
            // they are on disk.
            foreach (string path in m_files.Keys)
                Write(path);
        }
    }

    private static string PathOf(string file)
    {
        // A null file name means "savefile".
        return Path.Combine(Application.persistentDataPath, file ?? kDefaultFile);
    }

    private static JsonObject GetFile(string file)
    {
        string path = PathOf(file);
        JsonObject data;
        if (!m_files.TryGetValue(path, out data))
        {
            // An existing file must hold a JSON object at its root; a file that is absent starts
            // as an empty object.
            data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
            m_files.Add(path, data);
        }
        return data;
    }

    private static void Write(string path)
    {
        // Creates the data directory if it is absent; an existing one is left alone.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, m_files[path].ToJsonString(m_format));
    }

    private static JsonNode Encode(object value)
    {
        // These three stay untagged, so Decode recognizes them by JSON kind alone.
        if (value == null)
            return null;
        if (value is string)
            return JsonValue.Create((string)value);
        if (value is bool)
            return JsonValue.Create((bool)value);
        if (value is int)
            return JsonValue.Create((int)value);

        Type type = value.GetType();
        JsonNode payload;
        // Enums are stored as their Int64 value under the enum's type name.
        if (type.IsEnum)
            payload = JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        else if (type.IsPrimitive || value is decimal || value is DateTime || value is TimeSpan || value is Guid)
            payload = JsonSerializer.SerializeToNode(value, type);
        else if (value is IDictionary)
        {
            JsonObject entries = new JsonObject();
            // Keys become invariant strings, e.g. Dictionary<string,int> {"a":1} is saved as
            // {"$t":"System.Collections.Generic.Dictionary`2<System.String,System.Int32>","v":{"a":1}}.
            // Decode turns the keys back with Coerce.
            foreach (DictionaryEntry entry in (IDictionary)value)
                entries[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Encode(entry.Value);
            payload = entries;
        }
        else if (value is IEnumerable)
            payload = new JsonArray(((IEnumerable)value).Cast<object>().Select(Encode).ToArray());
        else if (value is ISerializable)
        {
            // The record fills a SerializationInfo itself, and each entry is encoded recursively
            // under its name.
            SerializationInfo info = new SerializationInfo(type, new FormatterConverter());
            ((ISerializable)value).GetObjectData(info, new StreamingContext(StreamingContextStates.File));
            JsonObject entries = new JsonObject();
            foreach (SerializationEntry entry in info)
                entries[entry.Name] = Encode(entry.Value);
            payload = entries;
        }
        else
        {
            JsonObject fields = new JsonObject();
            // Only public instance fields are saved; properties and private fields are dropped.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                fields[field.Name] = Encode(field.GetValue(value));
            payload = fields;
        }
        // Every non-plain value has this shape, and Decode reads it back through the "$t" and "v"
        // members.
        return new JsonObject { [kTypeTag] = TypeName(type), ["v"] = payload };
    }

    private static object Decode(JsonNode node)
    {
        // JSON null, which is how Encode stores a null value.
        if (node == null)
            return null;
        if (node is JsonValue)
        {
            string text;
            bool flag;
            // Checked in this order: string, bool, then int, which matches the three untagged
            // kinds Encode writes.
            if (node.AsValue().TryGetValue(out text))
                return text;
            if (node.AsValue().TryGetValue(out flag))
                return flag;
            return node.GetValue<int>();
        }

        // An unknown type name makes the whole value load as null.
        Type type = FindType((string)node[kTypeTag]);
        JsonNode payload = node["v"];
        if (type == null)
            return null;
        if (type.IsEnum)
            return Enum.ToObject(type, payload.GetValue<long>());
        if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
            return payload.Deserialize(type);

        if (type.IsArray)
        {
            // Each element is decoded and then coerced to the element type, so ints saved inside a
            // long[] come back as longs.
            JsonArray items = payload.AsArray();
            Array array = Array.CreateInstance(type.GetElementType(), items.Count);
            for (int i = 0; i < items.Count; ++i)
                array.SetValue(Coerce(Decode(items[i]), type.GetElementType()), i);
            return array;
        }

        if (typeof(IDictionary).IsAssignableFrom(type))
        {
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
            // A non-generic dictionary gets object keys, so its keys stay the saved strings.
            Type[] args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
            foreach (KeyValuePair<string, JsonNode> entry in payload.AsObject())
                dictionary[Coerce(entry.Key, args[0])] = Coerce(Decode(entry.Value), args[1]);
            return dictionary;
        }
        if (typeof(IEnumerable).IsAssignableFrom(type))
        {
            object collection = Activator.CreateInstance(type);
            Type item = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            // Collections are rebuilt through the first one-argument Add, Enqueue or Push that
            // matches the item type, in the saved order.
            MethodInfo add = type.GetMethod("Add", new[] { item }) ?? type.GetMethod("Enqueue", new[] { item }) ?? type.GetMethod("Push", new[] { item });
            foreach (JsonNode entry in payload.AsArray())
                add.Invoke(collection, new[] { Coerce(Decode(entry), item) });
            return collection;
        }
        if (typeof(ISerializable).IsAssignableFrom(type))
        {
            SerializationInfo info = new SerializationInfo(type, new FormatterConverter());
            foreach (KeyValuePair<string, JsonNode> entry in payload.AsObject())
            {
                object value = Decode(entry.Value);
                // Each value is added with its decoded runtime type, e.g. Int32 for a saved int,
                // before the record's (SerializationInfo, StreamingContext) constructor is called,
                // public or not.
                info.AddValue(entry.Key, value, value != null ? value.GetType() : typeof(object));
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
            return ctor.Invoke(new object[] { info, new StreamingContext(StreamingContextStates.File) });
        }

        // A non-public parameterless constructor is allowed. Saved names without a matching public
        // field are skipped, and fields missing from the save keep the values the constructor gave
        // them.
        object result = Activator.CreateInstance(type, true);
        foreach (KeyValuePair<string, JsonNode> entry in payload.AsObject())
        {
            FieldInfo field = type.GetField(entry.Key, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
                field.SetValue(result, Coerce(Decode(entry.Value), field.FieldType));
        }
        return result;
    }

    /// <summary>
    /// Fits a loaded value to the type asked for (e.g. a saved int read as float or as an enum).
    /// </summary>
    private static object Coerce(object value, Type type)
    {
        // For int? the target is int; for other types the target is the type itself.
        Type target = Nullable.GetUnderlyingType(type) ?? type;
        if (value == null)
            return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
        if (target.IsInstanceOfType(value))
            return value;
        if (target.IsEnum)
            return value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        // Anything else is returned unchanged, and the caller's cast decides whether it fits.
        return value;
    }

    // Type names without assembly parts: "System.Int64", "System.Int32[]",
    // "System.Collections.Generic.List`1<System.String>".
    private static string TypeName(Type type)
    {
        // Nested case: List<int[]> becomes "System.Collections.Generic.List`1<System.Int32[]>".
        if (type.IsArray)
            return TypeName(type.GetElementType()) + "[]";
        if (type.IsGenericType)
            return type.GetGenericTypeDefinition().FullName + "<" + string.Join(",", type.GetGenericArguments().Select(TypeName)) + ">";
        return type.FullName;
    }

    private static Type FindType(string name)
    {
        Type type;
        if (m_types.TryGetValue(name, out type))
            return type;

        // Strips "[]" and makes an array of the element type.
        if (name.EndsWith("[]"))
            type = FindType(name.Substring(0, name.Length - 2)).MakeArrayType();
        else if (name.EndsWith(">"))
        {
            int open = name.IndexOf('<');
            List<Type> args = new List<Type>();
            // Splits the arguments at commas at depth 0. In
            // "Dictionary`2<System.String,System.Int32>", the comma yields "System.String" and the
            // final '>' (last index, depth 0) yields "System.Int32". In
            // "List`1<List`1<System.Int32>>", the inner brackets raise and lower the depth, so the
            // last index yields "List`1<System.Int32>".
            for (int depth = 0, start = open + 1, i = start; i < name.Length; ++i)
            {
                if (name[i] == '<') ++depth;
                else if (name[i] == '>' && depth > 0) --depth;
                else if ((name[i] == ',' && depth == 0) || i == name.Length - 1)
                {
                    args.Add(FindType(name.Substring(start, i - start)));
                    start = i + 1;
                }
            }
            // The part before '<' is the generic definition, e.g.
            // "System.Collections.Generic.List`1".
            type = FindType(name.Substring(0, open)).MakeGenericType(args.ToArray());
        }
        else
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        m_types[name] = type;
        return type;
    }
}
