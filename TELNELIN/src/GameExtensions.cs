using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Extension methods the game uses on collections and transforms.
/// </summary>
public static class GameExtensions
{
    /// <summary>
    /// The value of a key as T (numbers are converted, e.g. a parsed long read as int or as an enum); default(T) if absent.
    /// </summary>
    public static T Get<T>(this Dictionary<string, object> dictionary, string key)
    {
        object value;
        if (!dictionary.TryGetValue(key, out value) || value == null)
            return default(T);
        if (value is T)
            return (T)value;
        if (typeof(T).IsEnum)
            return (T)Enum.ToObject(typeof(T), value);
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Shuffles the list in place and returns it.
    /// </summary>
    public static List<T> Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
        return list;
    }

    public static void setZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }
}
