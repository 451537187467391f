/// <summary>
/// App option model.
/// </summary>
public class AppOptionModel
{
    /// <summary>
    /// 飲酒対策の設定.
    /// </summary>
    private PlayerData.SwitchSelect drunkMeasureOption;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppOptionModel"/> class.
    /// </summary>
    public AppOptionModel()
    {
        this.drunkMeasureOption = PlayerData.Instance.GetDrunkMeasures();
    }

    /// <summary>
    /// Gets the drunk measures.
    /// </summary>
    /// <value>The drunk measures.</value>
    public int DrunkMeasures
    {
        get
        {
            // Maps the setting to the option index: Strength 0, Weak 1, OFF 2; any other value
            // gives -1.
            switch (this.drunkMeasureOption)
            {
                case PlayerData.SwitchSelect.Strength:
                    return 0;
                case PlayerData.SwitchSelect.Weak:
                    return 1;
                case PlayerData.SwitchSelect.OFF:
                    return 2;
            }

            return -1;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
    }

    /// <summary>
    /// Raises the click dream door event.
    /// </summary>
    public void OnClickDreamDoor()
    {
    }

    /// <summary>
    /// Ons the changed drunk measures option.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnChangedDrunkMeasuresOption(int value)
    {
        // Inverse of DrunkMeasures; indexes outside 0 to 2 keep the current setting but still save
        // it.
        switch (value)
        {
            case 0:
                this.drunkMeasureOption = PlayerData.SwitchSelect.Strength;
                break;
            case 1:
                this.drunkMeasureOption = PlayerData.SwitchSelect.Weak;
                break;
            case 2:
                this.drunkMeasureOption = PlayerData.SwitchSelect.OFF;
                break;
        }
        PlayerData.Instance.SetSwitch(PlayerData.DrunkMeasures, this.drunkMeasureOption);
        // Saved immediately so the choice survives a restart.
        PlayerData.Instance.Save();
    }
}
