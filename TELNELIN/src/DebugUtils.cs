using System.Threading;
using UnityEngine;

public static class DebugUtils
{
    private static Thread m_mainThread;

    /// <summary>
    /// True on the thread given to SetMainThread, or on any thread before it was given.
    /// </summary>
    public static bool IsMainThread
    {
        get { return m_mainThread == null || m_mainThread == Thread.CurrentThread; }
    }

    public static void SetMainThread(Thread thread)
    {
        m_mainThread = thread;
    }

    public static void Assert(bool condition, string message, string context)
    {
        if (!condition)
            Debug.LogError(string.IsNullOrEmpty(context) ? message : message + " (" + context + ")");
    }
}
