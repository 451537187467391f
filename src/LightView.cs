using UnityEngine;

/// <summary>
/// 車体照明: the light image follows the model's light.
/// </summary>
public class LightView : MonoBehaviour
{
	[SerializeField]
	GameObject lightImage;

	public void Init (ControlModeModel model)
	{
		model.ActionLightChange += SetLight;
	}

	public void Init (MortormanModeModel model)
	{
		model.ActionLightChange += SetLight;
	}

	void SetLight (bool isOn)
	{
		lightImage.SetActive (isOn);
	}
}
