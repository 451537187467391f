using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択肢トグルのグループ。ユーザーがオンにしたトグルの番号をOnToggleChangedで知らせる
/// </summary>
public class ToggleGroupObserver : MonoBehaviour
{
    /// <summary>
    /// In option order; they share a ToggleGroup, so one is on.
    /// </summary>
    [SerializeField]
    private List<Toggle> toggles;

    /// <summary>
    /// The index of the toggle the user turned on.
    /// </summary>
    public event Action<int> OnToggleChanged;

    private bool isSetting;

    void Awake()
    {
        for (int i = 0; i < toggles.Count; i++)
        {
            int index = i;
            toggles[i].onValueChanged.AddListener(isOn => OnValueChanged(index, isOn));
        }
    }

    /// <summary>
    /// Turns on the toggle of that index and the others off (-1: all off). It raises no
    /// OnToggleChanged: showing a stored value is no change by the user, so a handler added
    /// before it neither plays a click nor hands the value back to its model.
    /// </summary>
    public void SetToggleOn(int index)
    {
        isSetting = true;
        for (int i = 0; i < toggles.Count; i++)
        {
            if (i != index)
            {
                toggles[i].isOn = false;
            }
        }
        if (index >= 0 && index < toggles.Count)
        {
            toggles[index].isOn = true;
        }
        isSetting = false;
    }

    private void OnValueChanged(int index, bool isOn)
    {
        if (!isOn || isSetting || OnToggleChanged == null)
        {
            return;
        }
        OnToggleChanged(index);
    }
}
