// Stand-in for the Unity engine: coroutines and yield instructions, Time, Application, Debug, PlayerPrefs,
// SystemInfo, Screen and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Engine.Forget(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        internal bool additive;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>
        /// platform and systemLanguage are settable with fixed defaults here, while Unity's are
        /// read-only and report the device the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Where PlayerPrefs and the game's files live: DDAY_DATA, else a folder in the user's profile.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("DDAY_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DDay");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name) { Engine.QueueLevel(name, false); }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLevel(name, false); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLevel(name, true); }

        /// <summary>
        /// Quit here only logs and sets a flag and does not end the process, unlike Unity's player,
        /// which closes the application.
        /// </summary>
        public static void Quit()
        {
            if (!Engine.QuitRequested) AndroidJavaObject.Stop();
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// OpenURL only writes the address to the log, unlike Unity, which hands it to the system
        /// to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        /// <summary>Where the game's log goes; the console by default.</summary>
        public static TextWriter Output = Console.Out;

        public static void Log(object message) { Write(LogType.Log, message, null); }

        /// <summary>
        /// The context argument is ignored here, unlike Unity, which uses it to highlight that
        /// object when the console entry is selected in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }

        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }

        public static void LogError(object message) { Write(LogType.Error, message, null); }

        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Each DrawLine overload has an empty body in this stub, unlike Unity, which draws the
        /// line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                Output.WriteLine("[" + type + "] " + text + (stack == null ? string.Empty : Environment.NewLine + stack));
                Output.Flush();
            }
            Application.logCallback?.Invoke(text, stack ?? string.Empty, type);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string file;

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (values == null || file != path)
                {
                    file = path;
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each Set call, like DeleteKey, rewrites the whole JSON file at once, unlike Unity, which
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            lock (typeof(PlayerPrefs))
            {
                Values[key] = value;
                Save();
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (typeof(PlayerPrefs))
                return Values.TryGetValue(key, out object v) && !(v is string) ? Convert.ToInt32(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (typeof(PlayerPrefs))
                return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (typeof(PlayerPrefs)) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (typeof(PlayerPrefs))
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void Save()
        {
            lock (typeof(PlayerPrefs)) File.WriteAllText(file ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonConvert.SerializeObject(Values));
        }
    }

    public static class SystemInfo
    {
        /// <summary>A stable id of this machine and data folder, kept in PlayerPrefs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string key = "__deviceUniqueIdentifier";
                if (!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, Guid.NewGuid().ToString("N"));
                return PlayerPrefs.GetString(key);
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is a settable fixed 1280 by 720 here, while Unity's width and height are
        /// read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    /// <summary>Input state; the host (or a test) presses keys and buttons for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> heldButtons = new HashSet<int>();
        private static int inputFrame = -1;

        public static Vector3 mousePosition { get; set; }

        private static void Expire()
        {
            if (inputFrame >= Engine.Frame) return;
            downKeys.Clear();
        }

        /// <summary>Presses a key for the coming frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Expire();
            inputFrame = Engine.Frame + 1;
            downKeys.Add(key);
        }

        /// <summary>Presses (down) or releases (up) a mouse button at a screen position.</summary>
        public static void SetMouseButton(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) heldButtons.Add(button);
            else heldButtons.Remove(button);
            InputRaised?.Invoke(button, down, position);
        }

        /// <summary>Raised for each press or release, for input plug-ins.</summary>
        public static event Action<int, bool, Vector3> InputRaised;

        private static bool Current { get { return inputFrame == Engine.Frame; } }

        public static bool GetKeyDown(KeyCode key) { return Current && downKeys.Contains(key); }

        public static bool GetMouseButton(int button) { return heldButtons.Contains(button); }
    }
}
