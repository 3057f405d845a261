using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using TELNELIN.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELNELIN.Tests
{
    // What every test shares: the game's static state put back as it was when the tests started, fresh data and save
    // folders, scene objects built with their serialized references filled, and frames run until something happens.
    public static class TestGame
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<KeyValuePair<FieldInfo, object>> s_statics = new List<KeyValuePair<FieldInfo, object>>();

        public static readonly string Root = FindRoot();
        public static string ShippedData { get { return Path.Combine(Root, "TELNELIN", "Resources"); } }

        // Taken before any test runs: the static fields of the game, its server client and the plug-in stand-ins, less
        // constant tables (read-only values, collections that start filled).
        [ModuleInitializer]
        internal static void Snapshot()
        {
            foreach (Type type in new[] { typeof(World), typeof(TELNELIN.Model.Wallet), typeof(IAPBilling) }.SelectMany(t => t.Assembly.GetTypes()))
                if (!type.Name.Contains('<') && !type.ContainsGenericParameters)
                    foreach (FieldInfo field in type.GetFields(Static).Where(f => !f.IsLiteral))
                    {
                        object value = field.GetValue(null);
                        if (Clear(value) != null ? (int)value.GetType().GetProperty("Count").GetValue(value) > 0 : field.IsInitOnly) continue;
                        s_statics.Add(new KeyValuePair<FieldInfo, object>(field, value is Array array ? array.Clone() : value));
                    }
        }

        static MethodInfo Clear(object value) { return value is Array ? null : value?.GetType().GetMethod("Clear", Type.EmptyTypes); }

        static string FindRoot()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TELNELIN.sln"))) root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>
        /// A new game: every object, frame and static gone; data read from a new empty folder (or the given one) and saves
        /// written to a new one, unless restart is set, when the save and data folders stay (the game starts again on them).
        /// </summary>
        public static void Reset(string data = null, bool restart = false)
        {
            Engine.Reset();
            foreach (KeyValuePair<FieldInfo, object> entry in s_statics)
            {
                if (!entry.Key.IsInitOnly) entry.Key.SetValue(null, entry.Value is Array array ? array.Clone() : entry.Value);
                Clear(entry.Value)?.Invoke(entry.Value, null);
            }
            if (restart) return;
            Engine.resourcesPath = data ?? NewFolder("data");
            Application.persistentDataPath = NewFolder("saves");
        }

        public static string NewFolder(string kind)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "telnelin-" + kind + "-" + Guid.NewGuid())).FullName;
        }

        // A new data folder holding a copy of the shipped data, with the test's own files (name with extension, text) over it.
        public static string CopyOfShippedData(params (string file, string text)[] files)
        {
            string data = NewFolder("data");
            foreach (string file in Directory.GetFiles(ShippedData)) File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            foreach (var f in files) File.WriteAllText(Path.Combine(data, f.file), f.text);
            return data;
        }

        // A file in the data folder, as Resources reads it (name with its extension).
        public static void Write(string file, string content)
        {
            string path = Path.Combine(Engine.resourcesPath, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// A scene object holding T, its null serialized references (Component or GameObject fields) filled with blank
        /// children holding that type, then activated (Awake, OnEnable) unless active is false.
        /// </summary>
        public static T Make<T>(string name = null, bool active = true, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent);
            T component = go.AddComponent<T>();
            for (Type t = typeof(T); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(Instance | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    bool reference = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
                    if (!serialized || !reference || field.IsDefined(typeof(NonSerializedAttribute)) || (field.GetValue(component) as UnityEngine.Object)) continue;
                    GameObject child = new GameObject(field.Name);
                    child.transform.SetParent(go.transform);
                    field.SetValue(component, field.FieldType == typeof(GameObject) ? child
                        : field.FieldType.IsAbstract ? null : child.AddComponent(field.FieldType));
                }
            if (active) go.SetActive(true);
            return component;
        }

        // A field of the game's object, as the scene or the object itself set it.
        // A prefab: an object kept under an inactive holder, so only its copies run.
        public static T Prefab<T>(string name = null) where T : Component
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return Make<T>(name, parent: holder.transform);
        }

        public static void Set(object target, string name, object value) { Field(target, name).SetValue(target, value); }
        public static T Get<T>(object target, string name) { return (T)Field(target, name).GetValue(target); }
        static FieldInfo Field(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Instance | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // The scene's object of type T with the given name.
        public static T Find<T>(string name) where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name); }

        // The button with the given name clicked, as a tap on it does.
        public static void Click(string button) { Find<Button>(button).onClick.Invoke(); }

        // What the game wrote to the console while doing something.
        public static string ConsoleOutput(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.RunFrame(); }

        public static void RunUntil(Func<bool> done, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "the game did not get there");
                Engine.RunFrame();
                Thread.Sleep(2);
            }
        }

        // The address of the server stand-in's API.
        public static string Url(ServerStandIn server) { return "http://127.0.0.1:" + server.port + "/api"; }

        // A server call's answer, delivered on the frame loop.
        public static T Answer<T>(Action<Action<T>, Action<wfHttps.wfHttpsException>> call) where T : class
        {
            T answer = null;
            call(received => answer = received, error => Assert.Fail(error.Message));
            RunUntil(() => answer != null);
            return answer;
        }

        // The server stand-in on a free loopback port, and the boot scene pointed at it (the shipped data unless given).
        public static ServerStandIn Boot(string minimumClientVersion = "1.0.0", bool serverUp = true, string data = null, bool restart = false)
        {
            var server = new ServerStandIn(ServerStandIn.FreePort(), minimumClientVersion);
            if (serverUp) server.Start();
            Reset(data ?? ShippedData, restart);
            global::Boot.CreateScene(Url(server));
            return server;
        }
    }
}
