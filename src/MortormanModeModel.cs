/*
 * Holds the lever gear and the light state and forwards them to a SpeedMeterManager and to
 * listeners. Gear changes reach the meter as Slow, Stop or Fast, and toggling the light raises
 * ActionLightChange. The horn and click clips are loaded once in the constructor and replayed
 * through SoundManager.
 */
using System;
using UnityEngine;
using Fenvilor.Sound;

public class MortormanModeModel
{
    public event Action<int> ActionLeverChange;

    public event Action<bool> ActionLightChange;

    private SpeedMeterManager meterManager;

	private int gear;

	private bool isLight;

    private bool isBackDialogOpen;

	public MortormanModeModel()
	{
		gear = 1;
		isLight = false;
		meterManager = new SpeedMeterManager();

        this.hornSESoundData = new SoundData (SoundType.SE);
		this.hornSESoundData.Clip = Resources.Load<AudioClip> ("Sound/23");

        this.clickSoundData = new SoundData(SoundType.SE);
        this.clickSoundData.Clip = Resources.Load<AudioClip>("Sound/31");

        // Pushes the starting gear 1 to the meter; listeners added after construction never
        // receive this first event.
        ChangeLeverValue(gear);
	}

	public void Update()
	{
		meterManager.Update();
	}

	public void AddSpeedMeterListener(Action<float, float> action)
	{
		meterManager.AddListener(action);
	}

	public void ChangeLeverValue(int lever)
	{
		gear = lever;

		if (ActionLeverChange != null)
		{
			ActionLeverChange(this.gear);
		}

		// Lever 1 maps to Slow and lever 2 to Stop; every other value, such as 0 or 3, falls to
		// Fast.
		switch (lever)
		{
			case 1:
				meterManager.GearChange(ControllModeInputManager.Gear.Slow);
				break;
			default:
				meterManager.GearChange(ControllModeInputManager.Gear.Fast);
				break;
			case 2:
				meterManager.GearChange(ControllModeInputManager.Gear.Stop);
				break;
		}
    }

    public void ChangeLight()
	{
		isLight = !isLight;
		if (ActionLightChange != null)
		{
			ActionLightChange(isLight);
		}
    }

	private SoundData hornSESoundData;
	private SoundData clickSoundData;

	public void SoundHorn()
	{
		SoundManager.Instance.Play (this.hornSESoundData);
    }

	public void SoundClick()
	{
		SoundManager.Instance.Play (this.clickSoundData);
    }

    public void BackPanelOpen(bool flag)
    {
        isBackDialogOpen = flag;
    }
}
