// Stand-in for the Android side the app reaches through UnityPlayer.currentActivity: the activity
// (startActivity, the microphone permission from FENVILOR_MIC_PERMISSION, the WiFi service whose
// network name comes from FENVILOR_WIFI_SSID), Intent, and UnitySendMessage back into the scene.
using System;

namespace UnityEngine.AndroidStandIns
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        static Activity s_Activity;

        public static Activity currentActivity
        {
            get { return s_Activity ?? (s_Activity = new Activity()); }
        }

        /// <summary>Delivered on the main thread, at the start of the next frame.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Engine.Post(() =>
            {
                var go = GameObject.Find(gameObjectName);
                if (go == null) Debug.LogError("UnitySendMessage: no object " + gameObjectName);
                else go.SendMessage(methodName, message);
            });
        }

        /// <summary>A fresh process: a new activity, permissions read again from the settings.</summary>
        internal static void Reset() { s_Activity = null; }
    }

    public class Context
    {
        public Context getApplicationContext() { return this; }
    }

    public class Activity : Context
    {
        public const int PERMISSION_GRANTED = 0;
        public const int PERMISSION_DENIED = -1;
        public const string RecordAudio = "android.permission.RECORD_AUDIO";

        /// <summary>FENVILOR_MIC_PERMISSION: granted (default), ask-grant, ask-deny or blocked.</summary>
        public readonly string MicSetting;
        bool m_MicGranted;
        bool m_MicDeniedOnce;

        public Activity()
        {
            MicSetting = (Environment.GetEnvironmentVariable("FENVILOR_MIC_PERMISSION") ?? "").Trim().ToLowerInvariant();
            if (MicSetting == "") MicSetting = "granted";
            m_MicGranted = MicSetting == "granted";
        }

        public void startActivity(Intent intent) { Engine.Print("android: startActivity " + intent.Action); }

        public int checkSelfPermission(string permission)
        {
            return permission != RecordAudio || m_MicGranted ? PERMISSION_GRANTED : PERMISSION_DENIED;
        }

        /// <summary>As Android: true after the user has denied once, false once the permission is blocked.</summary>
        public bool shouldShowRequestPermissionRationale(string permission)
        {
            return permission == RecordAudio && m_MicDeniedOnce && MicSetting != "blocked";
        }

        /// <summary>The system's permission dialog, answered as the setting says.</summary>
        public bool RequestMicrophone()
        {
            m_MicGranted = MicSetting == "granted" || MicSetting == "ask-grant";
            if (!m_MicGranted) m_MicDeniedOnce = true;
            Engine.Print("android: permission " + RecordAudio + " " + (m_MicGranted ? "granted" : "denied"));
            return m_MicGranted;
        }

        public object getSystemService(string name) { return name == "wifi" ? new WifiManager() : null; }
    }

    [JavaClass("android.content.Intent")]
    public class Intent
    {
        public string Action { get; private set; }
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent setAction(string action) { Action = action; return this; }
    }

    public class WifiManager
    {
        public WifiInfo getConnectionInfo() { return new WifiInfo(); }
    }

    public class WifiInfo
    {
        /// <summary>Quoted, as Android gives it; "&lt;unknown ssid&gt;" when the phone is on no WiFi.</summary>
        public string getSSID()
        {
            string ssid = Environment.GetEnvironmentVariable("FENVILOR_WIFI_SSID");
            return string.IsNullOrEmpty(ssid) ? "<unknown ssid>" : "\"" + ssid + "\"";
        }
    }
}
