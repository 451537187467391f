/*
 * Turns the needle from the model's current speed: the angle is 120 minus 2.4 times it, so 0 gives
 * 120 degrees, 50 gives 0 and 100 gives -120.
 */
using UnityEngine;

/// <summary>
/// スピードメーター: the needle turns from +120 degrees (0) to -120 degrees (100).
/// </summary>
public class SpeedMeterView : MonoBehaviour
{
	const float ZeroAngle = 120f;

	const float AnglePerSpeed = 2.4f;

	[SerializeField]
	Transform needle;

	public void Init (ControlModeModel model)
	{
		model.AddSpeedMeterListener (SetSpeed);
	}

	public void Init (MortormanModeModel model)
	{
		model.AddSpeedMeterListener (SetSpeed);
	}

	void SetSpeed (float current, float target)
	{
		needle.localEulerAngles = new Vector3 (0, 0, ZeroAngle - current * AnglePerSpeed);
	}
}
