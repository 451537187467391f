/*
 * Turns its cancel and go-next taps into ActionCancel, which carries this popup's GameObject, and
 * ActionGoNext; a tap with no subscriber does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// SSIDを変更せずにすすむ前の注意ポップアップ
/// </summary>
public class CautionBeforeSSIDPopup : MonoBehaviour
{
    /// <summary>
    /// Gets this popup's GameObject.
    /// </summary>
    public event Action<GameObject> ActionCancel;

    public event Action ActionGoNext;

    public void OnClickCancel()
    {
        if (ActionCancel != null)
        {
            ActionCancel(gameObject);
        }
    }

    public void OnClickGoNext()
    {
        if (ActionGoNext != null)
        {
            ActionGoNext();
        }
    }
}
