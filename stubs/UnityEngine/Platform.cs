// Stands in for UnityEngine's Application, Debug, Time, Screen, Input and the small platform classes.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static class Application
    {
        static string dataPathValue, persistentPathValue;

        /// <summary>
        /// Unlike Unity, this comes from UNITY_DATA_PATH or the nearest Assets folder at or above
        /// the working directory, cached after the first read.
        /// </summary>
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
        /// <summary>
        /// Shares the persistent folder, whereas Unity gives a separate cache directory.
        /// </summary>
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// Fixed in this stub: always Android, and isPlaying is always true.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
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
        /// <summary>
        /// Does not exit as Unity's Quit does: it prints and sets QuitRequested for the host to
        /// poll.
        /// </summary>
        public static void Quit() { Console.WriteLine("Application.Quit"); QuitRequested = true; }
        /// <summary>Set once the game has called Quit, for the host to stop its loop.</summary>
        public static bool QuitRequested { get; internal set; }
    }

    public static class Debug
    {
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
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        /// <summary>
        /// The context is ignored and only the first stack-trace line is printed, whereas Unity
        /// logs the whole trace.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            var trace = exception.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " " + (nl < 0 ? trace : trace.Substring(0, nl)).Trim());
        }
    }

    public static class Time
    {
        public static float time { get { return (float)EngineHost.clock; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)EngineHost.unscaledClock; } }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Same clock as unscaledTime here; in Unity realtimeSinceStartup also advances within a
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)EngineHost.unscaledClock; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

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
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    /// <summary>No pointer exists here: the mouse rests at the origin.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }

    public static class QualitySettings
    {
        static int level;
        /// <summary>
        /// Only stores the index; no setting changes, unlike Unity.
        /// </summary>
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Console.WriteLine("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}
