/*
 * Opens Android's system settings screen by building an Intent with the SETTINGS action and
 * starting it from Unity's current activity, then disposing of the Java references.
 */
using UnityEngine;

/// <summary>
/// AndroidのOSシステム設定アプリを起動するためのヘルパー
/// </summary>
public class OpenSettingAppHelper {
	public static void Open() {
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
				AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
				intent.Call<AndroidJavaObject>("setAction", "android.settings.SETTINGS");
				jo.Call("startActivity", intent);
                intent.Dispose();
			}
		}
	}
}
