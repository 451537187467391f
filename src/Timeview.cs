using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 時間表示部: the time of day of the game clock, shown only with the TimeChange option on.
/// </summary>
public class Timeview : MonoBehaviour
{
	[SerializeField]
	Text timeText;

	public void Init (ControlModeModel model)
	{
		model.AddActionTimeZoneListener (SetTimeZone);
		model.AddActionCheckVisibleListener (CheckVisible);
		CheckVisible ();
	}

	void SetTimeZone (string timeZone)
	{
		timeText.text = timeZone;
	}

	void CheckVisible ()
	{
		gameObject.SetActive (PlayerData.Instance.GetTimeChange () == PlayerData.SwitchSelect.ON);
	}
}
