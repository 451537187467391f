/*
 * Turns the popup's three button clicks into events: cancel passes the popup's own GameObject so
 * the listener knows which popup to act on, while change and no-change pass nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// SSID変更をすすめるポップアップ
/// </summary>
public class RecomendSSIDChangePopup : MonoBehaviour
{
    /// <summary>
    /// Gets this popup's GameObject.
    /// </summary>
    public event Action<GameObject> ActionCancel;

    public event Action ActionChange;

    public event Action ActionNoChange;

    public void OnClickCancel()
    {
        // Each handler checks for null first, because raising an event with no subscribers would
        // throw.
        if (ActionCancel != null)
        {
            ActionCancel(gameObject);
        }
    }

    public void OnClickChange()
    {
        if (ActionChange != null)
        {
            ActionChange();
        }
    }

    public void OnClickNoChange()
    {
        if (ActionNoChange != null)
        {
            ActionNoChange();
        }
    }
}
