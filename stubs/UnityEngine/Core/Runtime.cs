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
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// A null message prints as an empty line here, since Convert.ToString gives "" for null,
        /// where Unity logs "Null".
        /// </summary>
        public static void Log(object message) { Engine.Print(Convert.ToString(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
        public static void LogException(Exception e) { Engine.Print("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public enum RuntimePlatform { Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public const string identifier = "com.fenvilor.app";
        /// <summary>
        /// Starts at 30 here, where Unity's targetFrameRate starts at -1, the platform default.
        /// </summary>
        public static int targetFrameRate = 30;

        public static string version { get { return "1.0.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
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

        /// <summary>
        /// Only prints the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("URL opened: " + url); }

        [Obsolete("An older name for SceneManager.LoadScene.")]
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
        /// <summary>
        /// The size is fixed at 1280 by 720 whatever the orientation, where Unity reports the
        /// current screen.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 8.1.0 / API-27 (OPM1.171019.011/4448085)"; } }
        public static string deviceModel { get { return "Generic Android-Phone"; } }
    }

    public static class Input
    {
        /// <summary>
        /// No input ever arrives: the position is always zero and no button is ever pressed.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButtonDown(int button) { return false; }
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
        /// <summary>
        /// Types derived from UnityEngine.Object are built and filled here, where Unity's FromJson
        /// throws for them and needs FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, UnityJson.Settings); }
        public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, UnityJson.Settings); }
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
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, where Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type Needed;
        public RequireComponent(Type needed) { Needed = needed; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The namespace exists; nothing in it is used by the app.</summary>
    internal static class NetworkingNamespace { }
}

namespace UnityEngine.Assertions
{
    /// <summary>The namespace exists; nothing in it is used by the app.</summary>
    internal static class AssertionsNamespace { }
}
