using System;
using UnityEngine;

/// <summary>
/// Dream door manager.
/// With the DreamDoor option on, movies present, not recording and the driver camera, a gear
/// held on Fast for 20 seconds opens the dream door: the weather and time filters are hidden, a
/// warp runs for 3 seconds (or until WarpRemove), then the next movie is handed to the play-movie
/// listeners. StopMovie (the movie's end) closes it again.
/// </summary>
public class DreamDoorManager
{
    /// <summary>
    /// Fast を続ける時間（秒）.
    /// </summary>
    private const float FastTimeToOpen = 20f;

    /// <summary>
    /// ワープの時間（秒）.
    /// </summary>
    private const float WarpTime = 3f;

    /// <summary>
    /// 天気のオブジェクト.
    /// </summary>
    private GameObject particleObject;

    /// <summary>
    /// タイムフィルタのオブジェクト.
    /// </summary>
    private GameObject timeFilterObject;

    /// <summary>
    /// The DreamDoor option.
    /// </summary>
    private bool isDreamDoorOption;

    /// <summary>
    /// False while recording.
    /// </summary>
    private bool isDreamDoorEnabled = true;

    /// <summary>
    /// The dream door is open (warp or movie).
    /// </summary>
    private bool isDreamDoorStart;

    /// <summary>
    /// The driver camera is on.
    /// </summary>
    private bool isDriverCamera = true;

    /// <summary>
    /// The warp is running.
    /// </summary>
    private bool isWarp;

    /// <summary>
    /// How long the gear has stayed on Fast.
    /// </summary>
    private float fastTimer;

    /// <summary>
    /// The warp's time left.
    /// </summary>
    private float warpTimer;

    /// <summary>
    /// The current gear.
    /// </summary>
    private ControllModeInputManager.Gear gear = ControllModeInputManager.Gear.Stop;

    private Action actionDreamDoorStart;

    private Action actionDreamDoorEnd;

    private Action<string> actionPlayMovie;

    private Action actionStopMovie;

    /// <summary>
    /// Initializes a new instance of the <see cref="DreamDoorManager"/> class.
    /// </summary>
    /// <param name="particleObject">The weather object.</param>
    /// <param name="timeFilterObject">The time filter object.</param>
    public DreamDoorManager(GameObject particleObject, GameObject timeFilterObject)
    {
        this.particleObject = particleObject;
        this.timeFilterObject = timeFilterObject;
        this.isDreamDoorOption = PlayerData.Instance.GetDreamDoor() == PlayerData.SwitchSelect.ON;
    }

    /// <summary>
    /// Sets a value indicating whether the dream door may open (not while recording).
    /// </summary>
    public bool IsDreamDoorEnabled
    {
        set { this.isDreamDoorEnabled = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the dream door is open.
    /// </summary>
    public bool IsDreamDoorStart
    {
        get { return this.isDreamDoorStart; }
    }

    /// <summary>
    /// Sets a value indicating whether the driver camera is on.
    /// </summary>
    public bool IsDriverCamera
    {
        set { this.isDriverCamera = value; }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        if (this.isDreamDoorStart)
        {
            this.UpdateWarp();
            return;
        }

        // The 20 seconds count only while every condition holds.
        if (!this.CanOpen())
        {
            this.fastTimer = 0;
            return;
        }

        this.fastTimer += Time.deltaTime;
        if (this.fastTimer >= FastTimeToOpen)
        {
            this.DreamDoorStart();
        }
    }

    private bool CanOpen()
    {
        return this.isDreamDoorOption && this.isDreamDoorEnabled && this.isDriverCamera &&
            this.gear == ControllModeInputManager.Gear.Fast && MovieList.Instance.IsExistMovie();
    }

    private void DreamDoorStart()
    {
        this.isDreamDoorStart = true;
        this.fastTimer = 0;

        if (this.actionDreamDoorStart != null)
        {
            this.actionDreamDoorStart();
        }

        this.particleObject.SetActive(false);
        this.timeFilterObject.SetActive(false);

        this.isWarp = true;
        this.warpTimer = WarpTime;
    }

    private void UpdateWarp()
    {
        if (!this.isWarp)
        {
            return;
        }

        this.warpTimer -= Time.deltaTime;
        if (this.warpTimer <= 0)
        {
            this.WarpRemove();
        }
    }

    /// <summary>
    /// Ends the warp and hands the next movie to the play-movie listeners.
    /// </summary>
    public void WarpRemove()
    {
        if (!this.isWarp)
        {
            return;
        }

        this.isWarp = false;

        if (this.actionPlayMovie != null)
        {
            this.actionPlayMovie(MovieList.Instance.NextMoviePath());
        }
    }

    /// <summary>
    /// Closes the dream door: the movie stops, the weather and time filters come back.
    /// </summary>
    public void StopMovie()
    {
        if (!this.isDreamDoorStart)
        {
            return;
        }

        this.isWarp = false;

        if (this.actionStopMovie != null)
        {
            this.actionStopMovie();
        }

        this.particleObject.SetActive(true);
        this.timeFilterObject.SetActive(true);
        this.isDreamDoorStart = false;

        if (this.actionDreamDoorEnd != null)
        {
            this.actionDreamDoorEnd();
        }
    }

    /// <summary>
    /// Gears the change.
    /// </summary>
    /// <param name="gear">Gear.</param>
    public void GearChange(ControllModeInputManager.Gear gear)
    {
        this.gear = gear;
    }

    public void AddActionDreamDoorStartListener(Action act)
    {
        this.actionDreamDoorStart += act;
    }

    public void AddActionDreamDoorEndListener(Action act)
    {
        this.actionDreamDoorEnd += act;
    }

    public void AddActionPlayMovieListener(Action<string> act)
    {
        this.actionPlayMovie += act;
    }

    public void AddActionStopMovieListener(Action act)
    {
        this.actionStopMovie += act;
    }
}
