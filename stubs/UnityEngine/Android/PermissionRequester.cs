// Stand-in for the Android permission plugin PermissionChecker calls: it asks the activity for the
// microphone permission (answered from FENVILOR_MIC_PERMISSION) and sends "GRANTED" or "DENIED" back
// into the scene by UnitySendMessage.
namespace UnityEngine.AndroidStandIns
{
    [JavaClass("com.fenvilor.plugin.PermissionRequester")]
    public static class PermissionRequester
    {
        public static void requestMicrophonePermission(Activity activity, string gameObjectName, string methodName)
        {
            string answer = activity.RequestMicrophone() ? "GRANTED" : "DENIED";
            UnityPlayer.UnitySendMessage(gameObjectName, methodName, answer);
        }
    }
}
