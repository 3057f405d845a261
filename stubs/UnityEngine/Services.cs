// Stand-in for the game engine's Time, Debug and Application services.
using System;
using System.IO;

namespace UnityEngine
{
    // Fixed-step clock advanced by Engine.RunFrame.
    public static class Time
    {
        const float Step = 1f / 30f;
        /// <summary>
        /// deltaTime and unscaledDeltaTime are a fixed 1/30 s here, unlike the engine, where they
        /// are the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return Step; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; time = frameCount * Step; }
        internal static void Reset() { frameCount = 0; time = 0f; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { LogError(exception); }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "telnelin-data");
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int loadedLevel { get { return 0; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static void LoadLevel(int index) { Debug.Log("LoadLevel(" + index + "): no scenes in this player"); }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// This only logs and sets Engine.quitRequested, where the engine's Quit would close a
        /// built player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
    }
}
