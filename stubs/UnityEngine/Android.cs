// Stand-in for the game engine's Java bridge: there is no Java here, so every call answers default(T)
// (a Java object asked for is an empty one, whose calls answer default in turn); a call without an answer is logged.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { Debug.Log("[java] " + methodName); }
        public T Call<T>(string methodName, params object[] args) { return Empty<T>(); }
        public T GetStatic<T>(string fieldName) { return Empty<T>(); }
        static T Empty<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static void ExceptionClear() { }
    }
}
