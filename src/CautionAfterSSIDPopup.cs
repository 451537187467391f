/*
 * Raises ActionCancel with its own GameObject, or ActionOpenWifi, when its buttons are tapped;
 * with no subscriber, a tap does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// SSID変更後、端末のWiFi設定をすすめる注意ポップアップ
/// </summary>
public class CautionAfterSSIDPopup : MonoBehaviour
{
    /// <summary>
    /// Gets this popup's GameObject.
    /// </summary>
    public event Action<GameObject> ActionCancel;

    /// <summary>
    /// Unlike ActionCancel, this event carries no argument.
    /// </summary>
    public event Action ActionOpenWifi;

    public void OnClickCancel()
    {
        if (ActionCancel != null)
        {
            ActionCancel(gameObject);
        }
    }

    public void OnClickOpenWifi()
    {
        if (ActionOpenWifi != null)
        {
            ActionOpenWifi();
        }
    }
}
