using UnityEngine;

/// <summary>
/// 変換中ダイアログ: on the object "RecordConvertDialog", which stays active so it can be found;
/// its dialog child is shown while a recording is converted.
/// </summary>
public class RecordConverDialogView : MonoBehaviour
{
	[SerializeField]
	GameObject dialog;

	public void SetVisible (bool visible)
	{
		dialog.SetActive (visible);
	}

	public bool IsVisible ()
	{
		return dialog.activeSelf;
	}
}
