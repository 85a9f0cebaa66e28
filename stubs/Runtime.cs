// Stand-in for the Unity engine (UnityEngine), which can't be had here: time, input, screen,
// application, device info, saved preferences and the log. Input, screen size, platform and
// device are set by the start or a test, as a device would; PlayerPrefs is kept in a file
// under Application.persistentDataPath so that it survives between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>What the input devices did this frame; the engine clears it after each frame.</summary>
    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly bool[] mouseDown = new bool[3];
        internal static readonly bool[] mouseHeld = new bool[3];
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();
        internal static readonly HashSet<string> keysDown = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool touchSupported { get; set; }

        internal static void Clear()
        {
            touches.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseHeld, 0, 3);
            buttonsDown.Clear();
            keysDown.Clear();
            axes.Clear();
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return mouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseDown[button];
        }

        /// <summary>
        /// Here, in GetKeyDown and in GetAxis, an unknown name gives false or 0; Unity throws an
        /// ArgumentException for a button, key or axis name it does not know.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetKeyDown(string name)
        {
            return keysDown.Contains(name);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0;
        }

        public static bool anyKeyDown
        {
            get { return keysDown.Count > 0 || Array.IndexOf(mouseDown, true) >= 0; }
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions { get; set; }

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            fullScreen = true;
            resolutions = new Resolution[0];
        }

        /// <summary>
        /// The new size takes effect at once here, whereas Unity applies a resolution change only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        WSAPlayerX86,
        WSAPlayerX64,
        WSAPlayerARM,
        tvOS
    }

    /// <summary>
    /// This enum lacks Unity's Assert member, which sits between Error and Warning there, so
    /// Warning, Log and Exception are each one lower as numbers than in Unity.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get; set; }

        static Application()
        {
            persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-stand-in");
            Reset();
        }

        internal static void Reset()
        {
            platform = RuntimePlatform.LinuxPlayer;
            targetFrameRate = -1;
        }

        /// <summary>
        /// Only sets Engine.QuitRequested, whereas Unity's Quit shuts down the running player.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        internal static void Log(string text, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            var handler = logMessageReceived;
            if (handler != null)
                handler(text, stackTrace, type);
        }
    }

    public enum DeviceType
    {
        Handheld,
        Desktop
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in device";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(Convert.ToString(message), "", LogType.Log);
        }

        public static void LogError(object message)
        {
            Application.Log(Convert.ToString(message), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    /// <summary>Preferences kept as one JSON file under persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
