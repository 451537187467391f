/*
 * Holds an editable copy of six control and option switches for an options screen. The constructor
 * reads each value from PlayerData, and the OnChanged methods take the UI's selected index and
 * update only this copy. Save writes all six back and persists them, so nothing is stored before
 * Save is called. The properties turn the values back into indexes for the UI, and the events let
 * the screen react when the dream door option cannot be turned on.
 */
using System;

public class ControlModeOptionModel
{
    private PlayerData.SwitchSelect masconMode;

    private PlayerData.SwitchSelect timeChangeOption;

    private PlayerData.SwitchSelect weatherChangeOption;

    private PlayerData.SwitchSelect dreamDoorOption;

    private PlayerData.SwitchSelect playTimeNotifyOption;

    private PlayerData.SwitchSelect drivingSheetChangeOption;

    public event Action OnStartGame;

    public event Action OnMovieNotExist;

    public event Action OnStartAppOption;

    public event Action<int> OnReturnDreamDoorOption;

    private bool enableValueChanged;

    /// <summary>
    /// Two-choice options use index 0 for ON and 1 for OFF; any other stored value reads as -1.
    /// </summary>
    public int MasconOption
    {
        get
        {
            return OnOffConvertToInt(masconMode);
        }
    }

    public int TimeChangeOption
    {
        get
        {
            return OnOffConvertToInt(timeChangeOption);
        }
    }

    public int WeatherChangeOption
    {
        get
        {
            return OnOffConvertToInt(weatherChangeOption);
        }
    }

    public int DreamDoorOption
    {
        get
        {
            return OnOffConvertToInt(dreamDoorOption);
        }
    }

    public int DrivingSheetOption
    {
        get
        {
            return OnOffConvertToInt(drivingSheetChangeOption);
        }
    }
    public int PlayTimeNotifyOption
    {
        get
        {
            // Three-choice index: Min30 is 0, Min10 is 1 and OFF is 2, matching
            // OnChangedPlayTimeNotifyOption; any other value gives -1.
            switch (playTimeNotifyOption)
            {
                case PlayerData.SwitchSelect.Min30:
                    return 0;
                case PlayerData.SwitchSelect.Min10:
                    return 1;
                case PlayerData.SwitchSelect.OFF:
                    return 2;
            }
            return -1;
        }
    }

    public ControlModeOptionModel()
    {
        this.masconMode = PlayerData.Instance.GetMasconMode();
        this.timeChangeOption = PlayerData.Instance.GetTimeChange();
        this.weatherChangeOption = PlayerData.Instance.GetWeatherChange();
        this.dreamDoorOption = PlayerData.Instance.GetDreamDoor();
        this.playTimeNotifyOption = PlayerData.Instance.GetPlayTimeAlert();
        this.drivingSheetChangeOption = PlayerData.Instance.GetDrivingSheet();
    }

    public void OnChangedMasconOption(int value)
    {
        masconMode = GetOnOffValue(value);
    }

    public void OnChangedTimeChangeOption(int value)
    {
        timeChangeOption = GetOnOffValue(value);
    }

    public void OnChangedWeatherChangeOption(int value)
    {
        weatherChangeOption = GetOnOffValue(value);
    }

    /// <summary>
    /// Turning the option off is always accepted, but turning it on is kept only when MovieList
    /// reports an existing movie. Otherwise the stored value stays as it was, and OnMovieNotExist
    /// is raised so the screen can ask the user.
    /// </summary>
    public void OnChangedDreamDoorOption(int value)
    {
        PlayerData.SwitchSelect onOff = GetOnOffValue(value);
        if (onOff == PlayerData.SwitchSelect.OFF)
        {
            dreamDoorOption = onOff;
            return;
        }
        if (MovieList.Instance.IsExistMovie())
        {
            dreamDoorOption = onOff;
            return;
        }
        if (OnMovieNotExist != null)
        {
            OnMovieNotExist();
        }
    }

    public void OnChangedPlayTimeNotifyOption(int value)
    {
        // Indexes outside 0 to 2 match no case, leaving the previous value in place.
        switch (value)
        {
            case 0:
                playTimeNotifyOption = PlayerData.SwitchSelect.Min30;
                break;
            case 1:
                playTimeNotifyOption = PlayerData.SwitchSelect.Min10;
                break;
            case 2:
                playTimeNotifyOption = PlayerData.SwitchSelect.OFF;
                break;

        }
    }

    public void OnChangedDrivingSheetOption(int value)
    {
        drivingSheetChangeOption = GetOnOffValue(value);
    }

    public void Save()
    {
        var data = PlayerData.Instance;
        data.SetSwitch(PlayerData.MasconMode, masconMode);
        data.SetSwitch(PlayerData.TimeChange, timeChangeOption);
        data.SetSwitch(PlayerData.WeatherChange, weatherChangeOption);
        data.SetSwitch(PlayerData.DreamDoor, dreamDoorOption);
        data.SetSwitch(PlayerData.PlayTimeAlert, playTimeNotifyOption);
        data.SetSwitch(PlayerData.DrivingSheet, drivingSheetChangeOption);
        data.Save();
    }

    /// <summary>
    /// Only 0 means ON; every other index, including negatives and 2, becomes OFF. For example,
    /// OnChangedMasconOption(0) makes MasconOption read 0, and OnChangedMasconOption(3) makes it
    /// read 1.
    /// </summary>
    private PlayerData.SwitchSelect GetOnOffValue(int value)
    {
        PlayerData.SwitchSelect onOff;
        if (value == 0)
        {
            onOff = PlayerData.SwitchSelect.ON;
        }
        else
        {
            onOff = PlayerData.SwitchSelect.OFF;
        }
        return onOff;
    }

    private int OnOffConvertToInt(PlayerData.SwitchSelect ss)
    {
        if (ss == PlayerData.SwitchSelect.OFF)
        {
            return 1;
        }
        else if (ss == PlayerData.SwitchSelect.ON)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// true raises OnStartAppOption; false forces the dream door option to OFF and reports index 1,
    /// the OFF index from OnOffConvertToInt, so the UI control can be set back.
    /// </summary>
    public void OnClickDialogButton(bool value)
    {
        if (value)
        {
            if (OnStartAppOption != null)
            {
                OnStartAppOption();
            }
        }
        else
        {
            dreamDoorOption = PlayerData.SwitchSelect.OFF;
            if (OnReturnDreamDoorOption != null)
            {
                OnReturnDreamDoorOption(1);
            }
        }
    }
}
