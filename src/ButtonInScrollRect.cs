using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button inside a ScrollRect: onClickedSelf is raised when the pointer goes down and up on it with
/// no drag between, so scrolling the list over it does not count as a tap.
/// </summary>
public class ButtonInScrollRect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action onClickedSelf;

    private bool pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
    }

    /// <summary>
    /// A drag that starts on the button releases it with dragging set.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        bool tapped = pressed && !eventData.dragging;
        pressed = false;
        if (tapped && onClickedSelf != null)
        {
            onClickedSelf();
        }
    }
}
