// Stands in for UnityEngine's Application, Debug, Time, Screen, Input and the small platform classes.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string dataPathValue, persistentPathValue;

        public static string dataPath
        {
            get
            {
                if (dataPathValue != null) return dataPathValue;
                var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return dataPathValue = Path.GetFullPath(env).Replace('\\', '/');
                for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                {
                    var assets = Path.Combine(dir.FullName, "Assets");
                    if (Directory.Exists(assets)) return dataPathValue = assets.Replace('\\', '/');
                }
                return dataPathValue = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
            }
        }
        public static string persistentDataPath
        {
            get
            {
                if (persistentPathValue != null) return persistentPathValue;
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH");
                var path = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "run") : env);
                Directory.CreateDirectory(path);
                return persistentPathValue = path.Replace('\\', '/');
            }
        }
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string loadedLevelName { get { return EngineHost.ActiveScene; } }

        public static void LoadLevel(string name) { EngineHost.RequestScene(name, false, null); }
        public static void LoadLevelAdditive(string name) { EngineHost.RequestScene(name, true, null); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            EngineHost.RequestScene(name, false, op);
            return op;
        }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Console.WriteLine("Application.Quit"); QuitRequested = true; }
        /// <summary>Set once the game has called Quit, for the host to stop its loop.</summary>
        public static bool QuitRequested { get; internal set; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        static void Write(string kind, object message)
        {
            var text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace('\n', ' ');
            Console.WriteLine(kind + text);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            var trace = exception.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " " + (nl < 0 ? trace : trace.Substring(0, nl)).Trim());
        }
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
    }

    public static class Time
    {
        public static float time { get { return (float)EngineHost.clock; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)EngineHost.unscaledClock; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)EngineHost.unscaledClock; } }
        public static float fixedTime { get { return (float)EngineHost.fixedClock; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get { return (float)(EngineHost.clock - EngineHost.levelLoadClock); } }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>No pointer or keys exist here: input reads as idle.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyDown(string key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, KeypadEnter = 271,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class QualitySettings
    {
        public static int currentLevel { get; private set; }
        public static void SetQualityLevel(int index) { currentLevel = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { currentLevel = index; }
        public static int GetQualityLevel() { return currentLevel; }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Console.WriteLine("PlayFullScreenMovie: " + path);
            return true;
        }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }
        public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full); }
        public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black); }
        public static void Vibrate() { }
    }
}
