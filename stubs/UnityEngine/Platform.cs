// Stand-in for UnityEngine's PlayerPrefs, Screen, Resolution, SystemInfo, Application and Debug.
// PlayerPrefs is a dictionary saved to a file under Application.persistentDataPath; the
// screen and device are plain values that the host or a test sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>
        /// Every change is written to the JSON file at once here, whereas Unity keeps preferences
        /// in memory and writes them on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        /// <summary>The monitor's modes; the host or a test may set them (not settable in Unity).</summary>
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Rect safeArea { get; set; } = new Rect(0, 0, 1920, 1080);

        /// <summary>
        /// preferredRefreshRate is ignored and the new size takes effect at once, while Unity
        /// applies the change when the frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            safeArea = new Rect(0, 0, width, height);
            Debug.Log($"Window size set: {width} x {height}" + (fullscreen ? " (full screen)" : ""));
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>Desktop unless the host or a test sets it.</summary>
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName + "-device";
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "program-player");
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "program-cache");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The player's platform, Linux unless the host or a test sets it (not settable in Unity).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        /// <summary>Every URL the game asked to open, in order (the stand-in opens no browser).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Quit only records the request and logs it, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }

        internal static void ResetState() { openedURLs.Clear(); quitRequested = false; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception)
        {
            lock (EngineHost.exceptions) EngineHost.exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
        /// <summary>
        /// DrawLine does nothing here, while in Unity it draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }
}
