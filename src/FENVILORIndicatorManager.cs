/*
 * Drives a Java indicator object through Unity's Android bridge. The constructor looks up the
 * current activity. Show passes that activity, a name and the resource type, and keeps the int it
 * gets back. Dismiss hands that int back.
 */
using UnityEngine;
public class FENVILORIndicatorManager
{
    private AndroidJavaClass unityPlayer;
    private AndroidJavaObject unityActivity;
    private AndroidJavaObject indicatorManager;
    /// <summary>
    /// Show overwrites this value on each call, so Dismiss passes only the value from the latest
    /// Show.
    /// </summary>
    private int currentIndicator;
    private static readonly string DEF_TYPE = "layout";

    public FENVILORIndicatorManager() {
        this.unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        this.unityActivity = this.unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        this.indicatorManager = new AndroidJavaObject("jp.co.evnetec.IndicatorManager");
    }

    public void Show(string name) {
        this.currentIndicator = this.indicatorManager.Call<int>("show", new object[]{
            this.unityActivity,
            name,
            DEF_TYPE});
    }

    public void Dismiss() {
        this.indicatorManager.Call("dismiss", new object[]{
            this.unityActivity,
            this.currentIndicator});
    }
}
