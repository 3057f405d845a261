// Stand-in for the game engine's Resources: loads text assets and JSON-filled ScriptableObjects from Engine.resourcesPath,
// and the prefabs put in its prefab table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".csv", ".bytes", ".json", ".xml" };

        // Prefabs by path: scenes and prefabs are not files here, so whoever builds one (a test) puts it here.
        public static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        // Missing files give null, except art (sprites, textures, audio, materials, fonts), which comes back blank.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (prefabs.TryGetValue(path, out Object prefab) && type.IsInstanceOfType(prefab)) return prefab;
            string file = Path.Combine(Engine.resourcesPath ?? "", path);
            // Both the one-argument Load and Load<Object> ask for type Object, which only reaches
            // this branch. They find text files and table prefabs but never a JSON
            // ScriptableObject, while Unity's untyped Load returns whatever asset sits at the
            // path.
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string found = s_textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                if (found != null) return new TextAsset(File.ReadAllBytes(found)) { name = Path.GetFileName(path) };
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                // Each call builds a new instance from the file, so two loads of one path give
                // distinct objects; Unity hands back the one loaded asset.
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(file + ".json")))
                    Fill(so, doc.RootElement);
                so.name = Path.GetFileName(path);
                Engine.FindMethod(type, "OnEnable", 0)?.Invoke(so, null); // as the engine does once an asset is loaded
                return so;
            }
            else if (new[] { typeof(Sprite), typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Font) }.Any(t => t.IsAssignableFrom(type)))
            {
                // Unity returns null when no asset exists at the path; here any path asked for as
                // art yields a fresh blank object, so a misspelt path still loads.
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = Path.GetFileName(path);
                return blank;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // Sets public and [SerializeField] fields (base classes included) from the JSON object's same-named properties.
        static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && json.TryGetProperty(f.Name, out JsonElement value))
                        f.SetValue(target, Read(f.FieldType, value));
        }

        // Creates an object as the engine does when it loads one: through its parameterless constructor, or, for a type that
        // has none, without calling its own constructors (the nearest base class's parameterless one still runs).
        internal static object Create(Type type)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(any, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, true);
            object instance = RuntimeHelpers.GetUninitializedObject(type);
            Type basis = type.BaseType;
            while (basis.GetConstructor(any, null, Type.EmptyTypes, null) == null) basis = basis.BaseType;
            basis.GetConstructor(any, null, Type.EmptyTypes, null).Invoke(instance, null);
            return instance;
        }

        static object Read(Type type, JsonElement json)
        {
            if (json.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type.IsEnum)
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
            if (type == typeof(bool))
                return json.ValueKind == JsonValueKind.String ? bool.Parse(json.GetString()) : json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : json.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string raw = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
                return Convert.ChangeType(decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
                return json.ValueKind == JsonValueKind.String ? Load(json.GetString(), type) : null;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                var items = json.EnumerateArray().Select(e => Read(element, e)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement e in json.EnumerateArray()) list.Add(Read(type.GetGenericArguments()[0], e));
                return list;
            }
            object instance = Create(type);
            Fill(instance, json);
            return instance;
        }
    }
}
