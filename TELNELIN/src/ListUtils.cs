using System.Collections.Generic;

public static class ListUtils
{
    /// <summary>
    /// Like Contains, but false for a null list.
    /// </summary>
    public static bool Contains<T>(IList<T> list, T item)
    {
        return list != null && list.IndexOf(item) >= 0;
    }
}
