// Stand-in for the Unity engine: Application, Time, Debug, Screen, SystemInfo and Profiler. Time
// advances by a fixed step each frame (Host.FrameStep) and honours timeScale; Debug prints to
// standard output.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        static string persistentPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.0"; } }

        /// <summary>The folder where PlayerPrefs and the game's files are kept; the host sets it.</summary>
        public static string persistentDataPath
        {
            get { return persistentPath; }
            set { persistentPath = value; PlayerPrefs.Forget(); }
        }
        public static string dataPath { get { return persistentPath; } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }

        [Obsolete] public static int loadedLevel { get { return Host.ActiveScene.buildIndex; } }
        [Obsolete] public static string loadedLevelName { get { return Host.ActiveScene.name; } }

        /// <summary>True once the game asked to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void OpenURL(string url) { Console.WriteLine("[engine] OpenURL: " + url); }
        public static void Quit()
        {
            QuitRequested = true;
            Console.WriteLine("[engine] Application.Quit");
            Host.SendToAll("OnApplicationQuit");
            // As the engine does, the preferences are written to disk after OnApplicationQuit.
            PlayerPrefs.Save();
        }
    }

    public enum SystemLanguage { English = 10, Finnish = 13 }

    public static class Time
    {
        static float scaledTime, unscaledTimeValue, realTime, levelLoadTime, delta, unscaledDelta;

        internal static bool inFixedTimeStep;

        public static float time { get { return scaledTime; } }
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float smoothDeltaTime { get { return delta; } }
        public static float unscaledTime { get { return unscaledTimeValue; } }
        public static float realtimeSinceStartup { get { return realTime; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedTime { get { return scaledTime; } }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDelta = step;
            delta = step * timeScale;
            scaledTime += delta;
            unscaledTimeValue += step;
            realTime += step;
        }

        internal static void SceneLoaded() { levelLoadTime = scaledTime; }

        internal static void ResetClock()
        {
            scaledTime = unscaledTimeValue = realTime = levelLoadTime = delta = unscaledDelta = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedTimeStep = false;
        }
    }

    public static class Debug
    {
        /// <summary>Raised for each message logged, with its type; the tests listen here.</summary>
        public static event Action<LogType, string> Logged;

        public static bool isDebugBuild { get { return false; } }

        static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + text);
            if (Logged != null) Logged(type, text);
        }

        public static void Log(object message) { Write(LogType.Log, "", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, "Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    [Obsolete("Use UnityEngine.Profiling.Profiler")]
    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }
    }
}
