using UnityEngine;

/// <summary>
/// Android's microphone permission through the Java bridge. Android answers alike for a permission never
/// asked and one the user blocked ("don't ask again"); only whether it was asked before tells them
/// apart, so a request is remembered in PlayerPrefs.
/// </summary>
public class PermissionChecker
{
    private const string RecordAudio = "android.permission.RECORD_AUDIO";
    private const int PermissionGranted = 0;
    private const string RequestedKey = "MicrophonePermissionRequested";
    private const string PluginClass = "com.fenvilor.plugin.PermissionRequester";

    private static PermissionChecker instance;

    public static PermissionChecker Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PermissionChecker();
            }
            return instance;
        }
    }

    /// <summary>
    /// Denied and asked before with no rationale to show: Android will not ask again.
    /// </summary>
    public bool IsMicrophonePermissionDenied()
    {
        return !IsGranted() && PlayerPrefs.GetInt(RequestedKey) == 1 && !ShouldShowRationale();
    }

    /// <summary>
    /// Denied, and Android can still ask the user.
    /// </summary>
    public bool NeedRequestMicrophonePermission()
    {
        return !IsGranted() && !IsMicrophonePermissionDenied();
    }

    /// <summary>
    /// The plugin answers "GRANTED" or "DENIED" by UnitySendMessage to that object and method.
    /// </summary>
    public void RequestMicrophonePermission(string gameObjectName, string methodName)
    {
        PlayerPrefs.SetInt(RequestedKey, 1);
        PlayerPrefs.Save();
        using (AndroidJavaObject activity = CurrentActivity())
        using (AndroidJavaClass plugin = new AndroidJavaClass(PluginClass))
        {
            plugin.CallStatic("requestMicrophonePermission", activity, gameObjectName, methodName);
        }
    }

    private bool IsGranted()
    {
        using (AndroidJavaObject activity = CurrentActivity())
        {
            return activity.Call<int>("checkSelfPermission", RecordAudio) == PermissionGranted;
        }
    }

    private bool ShouldShowRationale()
    {
        using (AndroidJavaObject activity = CurrentActivity())
        {
            return activity.Call<bool>("shouldShowRequestPermissionRationale", RecordAudio);
        }
    }

    private static AndroidJavaObject CurrentActivity()
    {
        using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}
