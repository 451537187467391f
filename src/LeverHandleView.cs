using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// レバーハンドル: the lever follows the model's lever value (0 fast, 1 slow, 2 stop, 3 back).
/// </summary>
public class LeverHandleView : MonoBehaviour
{
	[SerializeField]
	Slider lever;

	public void Init (ControlModeModel model)
	{
		model.ActionLeverChange += SetLever;
	}

	public void Init (MortormanModeModel model)
	{
		model.ActionLeverChange += SetLever;
	}

	/**
	 * レバーを動かす。スライダーのイベントは止めておき、新しいレバー操作として伝わらないようにする
	 */
	void SetLever (int value)
	{
		Slider.SliderEvent onValueChanged = lever.onValueChanged;
		lever.onValueChanged = new Slider.SliderEvent ();
		lever.value = value;
		lever.onValueChanged = onValueChanged;
	}
}
