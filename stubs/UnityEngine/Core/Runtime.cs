// Stand-in for Unity's runtime statics: Time, Debug, Application (Android-like paths under the device
// folder FENVILOR_DEVICE_ROOT, network reachability from FENVILOR_NETWORK), Screen, SystemInfo, Input,
// PlayerPrefs (a file in the device folder), JsonUtility, WWW.EscapeURL and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static readonly DateTime s_Start = DateTime.Now;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)(DateTime.Now - s_Start).TotalSeconds; } }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Engine.Print(Convert.ToString(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Engine.Print("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public const string identifier = "com.fenvilor.app";
        public static int targetFrameRate = 30;
        public static bool runInBackground;

        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Fenvilor"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>The phone's storage root (as /storage/emulated/0 on a phone).</summary>
        public static string DeviceRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("FENVILOR_DEVICE_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "FenvilorDevice");
                }
                return root;
            }
        }

        static string AppFolder(string sub)
        {
            string path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(DeviceRoot, "Android"), "data"), identifier), sub);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return AppFolder("files"); } }
        public static string temporaryCachePath { get { return AppFolder("cache"); } }
        public static string dataPath { get { return AppFolder("base.apk"); } }

        public static NetworkReachability internetReachability
        {
            get
            {
                switch ((Environment.GetEnvironmentVariable("FENVILOR_NETWORK") ?? "").Trim().ToLowerInvariant())
                {
                    case "wifi": return NetworkReachability.ReachableViaLocalAreaNetwork;
                    case "mobile": return NetworkReachability.ReachableViaCarrierDataNetwork;
                    default: return NetworkReachability.NotReachable;
                }
            }
        }

        public static void OpenURL(string url) { Engine.Print("URL opened: " + url); }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        public static void Quit() { Engine.Quit(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 8.1.0 / API-27 (OPM1.171019.011/4448085)"; } }
        public static string deviceModel { get { return "Generic Android-Phone"; } }
        public static string deviceUniqueIdentifier { get { return "0000-fenvilor-device"; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
    }

    /// <summary>Kept in memory and written to the device folder on Save (and when the app quits).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_Values;

        static string FilePath
        {
            get
            {
                string dir = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.DeviceRoot, "Android"), "data"), Application.identifier), "shared_prefs");
                return Path.Combine(dir, Application.identifier + ".playerprefs.json");
            }
        }

        static Dictionary<string, JToken> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JToken>();
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue, JTokenType.Integer); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue, JTokenType.Float); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue, JTokenType.String); }

        static T Get<T>(string key, T defaultValue, JTokenType type)
        {
            JToken v;
            return Values.TryGetValue(key, out v) && v.Type == type ? v.ToObject<T>() : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, UnityJson.Settings); }
        public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, UnityJson.Settings); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, UnityJson.Settings); }
        public static void FromJsonOverwrite(string json, object target) { JsonConvert.PopulateObject(json, target, UnityJson.Settings); }
    }

    public sealed class WWW
    {
        /// <summary>Form-style escaping: letters, digits and -_.* stay; space becomes '+'; the rest %XX of UTF-8.</summary>
        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.*".IndexOf(c) >= 0) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
            : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.Networking
{
    /// <summary>The namespace exists; nothing in it is used by the app.</summary>
    internal static class NetworkingNamespace { }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { if (!condition) Debug.LogError("Assertion failed"); }
        public static void IsNotNull(object value) { if (value == null) Debug.LogError("Assertion failed: value is null"); }
    }
}
