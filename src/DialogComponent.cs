using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup on the prefabs "Prefabs/TemplatePopupCanvas" and "Prefabs/SSID_AndroidPopupCanvas". Its
/// buttons raise ActionDialogClickButtonListener: true for the yes/ok button, false for no/close.
/// </summary>
public class DialogComponent : MonoBehaviour
{
    private const string TemplatePath = "Prefabs/TemplatePopupCanvas";

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text dialogText;

    /// <summary>
    /// Hidden by the one-button form of Show.
    /// </summary>
    [SerializeField]
    private GameObject noButton;

    public event Action<bool> ActionDialogClickButtonListener;

    public void SetDialogTitleText(string title)
    {
        titleText.text = title;
    }

    public void SetDialogText(string text)
    {
        dialogText.text = text;
    }

    public void SetDialogTextFontSize(int size)
    {
        dialogText.fontSize = size;
    }

    public void OnClickYesButton()
    {
        Notify(true);
    }

    public void OnClickNoButton()
    {
        Notify(false);
    }

    private void Notify(bool flag)
    {
        if (ActionDialogClickButtonListener != null)
        {
            ActionDialogClickButtonListener(flag);
        }
    }

    /// <summary>
    /// One button: ok runs when it is tapped, then the popup is destroyed.
    /// </summary>
    public static DialogComponent Show(string title, string text, Action ok)
    {
        DialogComponent dialog = Create(title, text, ok, null);
        dialog.noButton.SetActive(false);
        return dialog;
    }

    /// <summary>
    /// Yes and no: the matching action runs, then the popup is destroyed.
    /// </summary>
    public static DialogComponent Show(string title, string text, Action yes, Action no)
    {
        return Create(title, text, yes, no);
    }

    /// <summary>
    /// The video browser's delete question: yes deletes, no keeps; the popup is destroyed either way.
    /// </summary>
    public static DialogComponent ShowVideoDelete(string title, string text, Action yes, Action no)
    {
        return Show(title, text, yes, no);
    }

    private static DialogComponent Create(string title, string text, Action yes, Action no)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load(TemplatePath));
        DialogComponent dialog = obj.GetComponent<DialogComponent>();
        dialog.SetDialogTitleText(title);
        dialog.SetDialogText(text);
        dialog.ActionDialogClickButtonListener += (flag) =>
        {
            Destroy(obj);
            Action action = flag ? yes : no;
            if (action != null)
            {
                action();
            }
        };
        return dialog;
    }
}
