using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 記録ボタン: on or off, with the running time shown while on. Its record lamp is an Animator
/// child, switched by VideoRecordManager.
/// </summary>
public class RecordButtonView : MonoBehaviour
{
	[SerializeField]
	Text timeText;

	bool isOn;

	public bool IsOn {
		get { return isOn; }
		set {
			isOn = value;
			timeText.text = "00:00";
			timeText.gameObject.SetActive (value);
		}
	}

	/**
	 * タップでON/OFFを切り替える
	 */
	public void OnValueChange ()
	{
		IsOn = !isOn;
	}

	public void SetTime (string time)
	{
		timeText.text = time;
	}
}
