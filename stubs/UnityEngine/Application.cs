// Stand-in for the Unity engine: Application, Time, Debug, Screen, SystemInfo and Profiler. Time
// advances by a fixed step each frame (Host.FrameStep) and honours timeScale; Debug prints to
// standard output.
using System;

namespace UnityEngine
{
    public static class Application
    {
        static string persistentPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

        public static int targetFrameRate { get; set; }
        public static bool isEditor { get { return false; } }
        [Obsolete] public static int loadedLevel { get { return Host.ActiveScene.buildIndex; } }

        /// <summary>The folder where PlayerPrefs and the game's files are kept; the host sets it.</summary>
        public static string persistentDataPath
        {
            get { return persistentPath; }
            set { persistentPath = value; PlayerPrefs.Forget(); }
        }

        /// <summary>The folder that holds the game's Resources folder, as the editor's Assets folder; the host sets it.</summary>
        public static string dataPath { get; set; }

        /// <summary>True once the game asked to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Unity opens the address in the system's browser, but here it is only printed to standard
        /// output.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[engine] OpenURL: " + url); }
        /// <summary>
        /// Unity ends the player here, but the program keeps running: QuitRequested records the
        /// request, OnApplicationQuit goes out and the preferences are saved.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Console.WriteLine("[engine] Application.Quit");
            Host.SendToAll("OnApplicationQuit");
            // The engine writes the preferences to disk when the application quits.
            PlayerPrefs.Save();
        }
    }

    public static class Time
    {
        static float scaledTime, realTime, levelLoadTime, delta;

        internal static bool inFixedTimeStep;

        public static float time { get { return scaledTime; } }
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : delta; } }
        public static float realtimeSinceStartup { get { return realTime; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            delta = step * timeScale;
            scaledTime += delta;
            realTime += step;
        }

        internal static void SceneLoaded() { levelLoadTime = scaledTime; }

        internal static void ResetClock()
        {
            scaledTime = realTime = levelLoadTime = delta = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedTimeStep = false;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        /// <summary>
        /// Unity uses the context object to point at the object in the editor, but it is ignored
        /// here.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// Unity draws a line in the scene view, but this body is empty and nothing is drawn.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Stand-in device"; } }
        /// <summary>
        /// The machine name stands in for the id. It is not a per-device hardware id as in Unity,
        /// so every run on one machine reports the same value.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    [Obsolete("Use UnityEngine.Profiling.Profiler")]
    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }
    }
}
