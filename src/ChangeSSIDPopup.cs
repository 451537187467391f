/*
 * Forwards the ok tap as OnEndInput with the field's current text, and the cancel tap as OnCancel;
 * Ssid only writes the field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 車両本体のSSID変更ポップアップ。決定ボタンで入力欄のSSIDをOnEndInputに渡す
/// </summary>
public class ChangeSSIDPopup : MonoBehaviour
{
    [SerializeField]
    private InputField inputField;

    public event Action<string> OnEndInput;

    public event Action OnCancel;

    public string Ssid
    {
        set
        {
            inputField.text = value;
        }
    }

    public void OnClickOk()
    {
        if (OnEndInput != null)
        {
            // The text is passed exactly as typed, even when it is empty.
            OnEndInput(inputField.text);
        }
    }

    public void OnClickCancel()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }
    }
}
