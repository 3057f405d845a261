using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// Loads named assets through Resources and keeps them until released. The asynchronous loads hand
/// their assets over on a later frame; a missing asset is handed over as null.
/// </summary>
public static class AssetManager
{
    private static readonly Dictionary<string, object> m_loaded = new Dictionary<string, object>();

    public static void GetObjectAsync<T>(string assetName, Action<T> callback)
    {
        T asset = GetObject<T>(assetName);
        if (callback != null)
            Later(() => callback(asset));
    }

    public static void GetObjectListAsync<T>(string[] assetNames, Action<T[]> callback)
    {
        T[] assets = assetNames.Select(GetObject<T>).ToArray();
        if (callback != null)
            Later(() => callback(assets));
    }

    // The frame loop's context runs what is posted to it at the start of the next frame.
    private static void Later(Action action)
    {
        SynchronizationContext.Current.Post(state => action(), null);
    }

    /// <summary>
    /// A bundle is the Resources folder of that name; its assets are loaded from it on request.
    /// </summary>
    public static void GetUnmanagedBundle(string bundleName, Action<AssetContainer> callback)
    {
        callback(new AssetContainer(bundleName));
    }

    /// <summary>
    /// The list of asset names of type T, read from the record "{T}DB" (empty if there is none).
    /// </summary>
    public static EntityDatabase GetDatabase<T>()
    {
        EntityDatabase database = GetObject<EntityDatabase>(typeof(T).Name + "DB");
        if (database == null)
        {
            database = ScriptableObject.CreateInstance<EntityDatabase>();
            database.name = typeof(T).Name + "DB";
        }
        return database;
    }

    public static void ReleaseAsset<T>(string assetName)
    {
        m_loaded.Remove(Key(typeof(T), assetName));
    }

    internal static T GetObject<T>(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
            return default(T);

        string key = Key(typeof(T), assetName);
        object asset;
        if (!m_loaded.TryGetValue(key, out asset) || (asset is UnityEngine.Object && !(UnityEngine.Object)asset))
        {
            asset = Load(assetName, typeof(T));
            if (asset == null)
                return default(T);
            m_loaded[key] = asset;
        }
        return (T)asset;
    }

    internal static object Load(string path, Type type)
    {
        UnityEngine.Object asset = Resources.Load(path, type);
        if (asset == null && type == typeof(TextAssetAsset))
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            if (text != null)
            {
                TextAssetAsset wrapper = ScriptableObject.CreateInstance<TextAssetAsset>();
                wrapper.name = text.name;
                wrapper.sourceFile = text;
                asset = wrapper;
            }
        }
        return asset;
    }

    private static string Key(Type type, string assetName)
    {
        return type.Name + ":" + assetName;
    }
}
