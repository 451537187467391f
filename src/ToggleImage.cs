/*
 * Mirrors a Toggle's state in its visuals: offGraphic is shown only while the toggle is off, and
 * the label turns black when on and white when off. Open and Close hide or show the lock image and
 * enable or disable the Toggle, and both do nothing when no lock image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleImage : MonoBehaviour {
    #pragma warning disable 0649

    public Graphic offGraphic;

    Toggle toggle;
    [SerializeField]
    Text labelText;

    [SerializeField]
    GameObject lockImage;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();
    }
    // Use this for initialization
    void Start () {
        toggle.onValueChanged.AddListener((bool value) =>
        {
            OnValueChanged(value);
        });

	    // The listener only fires on later changes, so the graphic is matched to the starting
	    // state here.
	    offGraphic.enabled = toggle.isOn == false;
	}

    void OnValueChanged(bool value)
    {
        if (offGraphic == null)
        {
            return;
        }

        offGraphic.enabled = (value == false);

        // A missing label only skips the colour change, after the graphic has already been
        // updated.
        if (labelText == null)
        {
            return;
        }

        if (value)
        {
            labelText.color = new Color(0, 0, 0);
        }
        else
        {
            labelText.color = new Color(1, 1, 1);
        }

        
    }

    public void Open()
    {
        if (lockImage == null)
        {
            return;
        }

        lockImage.SetActive(false);
        gameObject.GetComponent<Toggle>().enabled = true;
    }

    public void Close()
    {
        if (lockImage == null)
        {
            return;
        }

        lockImage.SetActive(true);
        gameObject.GetComponent<Toggle>().enabled = false;
    }

    public void SetOn()
    {
        toggle.isOn = true;
    }
}
