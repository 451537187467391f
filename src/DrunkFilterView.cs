using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Applies the player's drunk-measures setting to a set of filter RectTransforms at Awake, either
/// hiding them or setting their vertical scale.
/// </summary>
public class DrunkFilterView : MonoBehaviour
{
	[SerializeField]List<RectTransform> listFilterTransform;

	void Awake()
	{
		if(PlayerData.Instance.GetDrunkMeasures() == PlayerData.SwitchSelect.OFF)
		{
			DrundFilterDisable();
		}
		else
		{
			// For any value other than OFF, only the scale is set. Active state is not changed
			// here, so the filters keep whatever state they already had.
			FilterSize(PlayerData.Instance.GetDrunkMeasures());
		}
    }

    public void DrunkFilterEnabled()
    {
        FilterDisp(true);
    }

    public void DrundFilterDisable()
    {
        FilterDisp(false);
    }

    void FilterDisp(bool flag)
    {
        foreach(var e in listFilterTransform)
        {
            e.gameObject.SetActive(flag);
        }
    }

    void FilterSize(PlayerData.SwitchSelect select)
    {
        float size = 0.1f;

        // Strength gives a Y scale of 0.15, and any other value gives 0.1. X and Z are copied from
        // the current scale.
        if(select == PlayerData.SwitchSelect.Strength)
        {
            size = 0.15f;
        }

        foreach(var e in listFilterTransform)
        {
            e.transform.localScale = new Vector3(e.transform.localScale.x,size,e.transform.localScale.z);
        }
	}
}
