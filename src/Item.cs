/*
 * Shows one list row: UpdateItem keeps the raw name for GetName and formats it as a date, adding a
 * time when the name contains a dot. The two-argument overload also sets the row's toggle when one
 * is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// listItem用のデータクラス
/// </summary>
public class Item : UIBehaviour
{
    [SerializeField]
    private Text uiText;

    [SerializeField]
    private Toggle toggle;

    private string name;

    private readonly Color[] colors = new Color[]
        {
            new Color(1, 1, 1, 1),
            new Color(0.9f, 0.9f, 1f, 1.0f),
        };




    public void UpdateItem(string text)
    {
        name = text;
        
        // The text needs at least eight characters or Substring throws; "12345678" becomes
        // "1234/56/78".
        var label = text.Substring(0, 4) + "/" + text.Substring(4, 2) + "/" + text.Substring(6, 2);
        if (text.Contains("."))
        {
            // With a dot present, characters 8 to 13 form the time, so "12345678123456.x" shows
            // "1234/56/78 12:34:56".
            string time = " " + text.Substring(8, 2) + ":" + text.Substring(10, 2) + ":" + text.Substring(12, 2);
            label += time;
        }
        uiText.text = label;
    }

    public void UpdateItem(string text, bool isOn)
    {
        UpdateItem(text);

        if (toggle == null)
        {
            return;
        }

        toggle.isOn = isOn;
    }

    public string GetName() {
        return name;
    }
}
