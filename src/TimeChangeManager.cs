using System;
using UnityEngine;

/// <summary>
/// Time change manager.
/// </summary>
public class TimeChangeManager
{
    /// <summary>
    /// タイムスパン.
    /// </summary>
    public static readonly float GameTimeIntervalSeconds = 5;

    /// <summary>
    /// タイムインターバル. 
    /// </summary>
    public static readonly int AddGameTimeMinutes = 30;

    /// <summary>
    /// Sunsetの時刻.
    /// </summary>
    private static readonly int SunsetTime = 21;

    /// <summary>
    /// 夜になる時刻
    /// </summary>
    private static readonly int EveningTime;
    /// <summary>
    /// 午前の時刻
    /// </summary>
    private static readonly int MorningTime = 6;
    /// <summary>
    /// 昼の時刻
    /// </summary>
    private static readonly int DayTime = 13;

    /// <summary>
    /// StringのEventHandler.
    /// </summary>
    private Action<string> actionTimerUpdate;

    /// <summary>
    /// stringのActinListener.
    /// </summary>
    public event Action<string> ActionTimerUpdate
    {
        add { this.actionTimerUpdate += value; }
        remove { this.actionTimerUpdate -= value; }
    }

    /// <summary>
    /// Actionリスナ
    /// </summary>
    private Action actionCheckVisible;

    /// <summary>
    /// Actionリスナー
    /// </summary>
    public event Action ActionCheckVisible
    {
        add { this.actionCheckVisible += value; }
        remove { this.actionCheckVisible -= value; }
    }

    /// <summary>
    /// Game time comp.
    /// </summary>
    private TimeFilterComponent timeComponent;

    /// <summary>
    /// Game time.
    /// </summary>
    private DateTime gametime;

    /// <summary>
    /// Time.
    /// </summary>
    private string timezone = string.Empty;

    /// <summary>
    /// Sunset time.
    /// </summary>
    private DateTime sunsetTime;

    /// <summary>
    /// Is sun set.
    /// </summary>
    private bool isSunset;

    /// <summary>
    /// Is tonight.
    /// </summary>
    private bool isNight;

    /// <summary>
    /// Is sunset start.
    /// </summary>
    private bool isSunsetStartEnd;

    /// <summary>
    /// The timer.
    /// </summary>
    private float timer;

    /// <summary>
    /// Is time change.
    /// </summary>
    private bool isTimeChange = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeChangeManager"/> class.
    /// </summary>
    /// <param name="comp">Comp.</param>
    public TimeChangeManager(TimeFilterComponent comp)
    {
        // The component must be assigned before ActionGameTime and the callback hookup below,
        // which both go through it or its listeners.
        this.timeComponent = comp;
        // Sunset is at 21:00; CheckHour compares the game time of day against it for exact
        // equality, so the game time must land on the hour exactly.
        this.sunsetTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, SunsetTime, 0, 0);
        // The game clock starts at 13:00 today; with 30-minute steps it reaches 21:00 after 16
        // steps, about 80 real seconds at 5 seconds per step.
        this.gametime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DayTime, 0, 0);
        // Publishes the starting time-of-day label once, before any Update runs.
        this.ActionGameTime();
        // Set with "=" rather than "+=", so this manager replaces any earlier handler on the
        // component.
        this.timeComponent.ActionSunsetAnimationStartEnd = this.SunsetStartEnd;

        //時間変更なしの場合
        if (PlayerData.Instance.GetTimeChange() == PlayerData.SwitchSelect.OFF)
        {
            // With time change off the clock still advances and the label still updates; only the
            // sunset and night filter changes in CheckHour are skipped.
            this.isTimeChange = false;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        this.SetGameTime();
        this.CheckHour();
    }

    /// <summary>
    /// Sets the game time.
    /// </summary>
    private void SetGameTime()
    {
        // The label is raised every frame, not only when the hour changes, so listeners are called
        // once per frame.
        this.ActionGameTime();
        this.timer += Time.deltaTime;
        // Game time only advances once at least GameTimeIntervalSeconds of real time has built up.
        if (this.timer < GameTimeIntervalSeconds)
        {
            return;
        }
        // The timer resets to zero rather than subtracting the interval, so any time past 5
        // seconds in the triggering frame is dropped.
        this.timer = 0;
        var gameTimeStep = new TimeSpan(0, AddGameTimeMinutes, 0);
        // Each step adds AddGameTimeMinutes (30) minutes, so one game hour passes every 10 real
        // seconds.
        this.gametime += gameTimeStep;
    }

    /// <summary>
    /// Adds the action listener.
    /// タイマー表示リスナ追加
    /// </summary>
    /// <param name="info">Info.</param>
    public void AddActionListener(Action<string> info)
    {
        this.ActionTimerUpdate += info;
    }

    /// <summary>
    /// Adds the check visible listener.
    /// 表示リスナ追加
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddCheckVisibleListener(Action act)
    {
        this.ActionCheckVisible += act;
    }

    /// <summary>
    /// Actions the game time.
    /// </summary>
    private void ActionGameTime()
    {
        // These checks run in order and a later match overwrites an earlier one; when none
        // matches, the previous label is kept.
        if ((MorningTime <= this.gametime.Hour) && (this.gametime.Hour < DayTime))
        {
            this.timezone = "朝";
        }
        if ((DayTime <= this.gametime.Hour) && (this.gametime.Hour < SunsetTime))
        {
            this.timezone = "昼";
        }
        // EveningTime is never assigned, so it stays 0; this branch covers hours 21 to 23.
        if ((SunsetTime <= this.gametime.Hour) && (this.gametime.Hour != EveningTime))
        {
            this.timezone = "夕方";
        }
        // With EveningTime at 0, this branch covers hours 0 to 5.
        if ((EveningTime <= this.gametime.Hour) && (this.gametime.Hour < MorningTime))
        {
            this.timezone = "夜";
        }

        // The label is sent even when it has not changed since the last call.
        if (this.actionTimerUpdate != null)
        {
            this.actionTimerUpdate(this.timezone);
        }
    }

    /// <summary>
    /// Checks the hour.
    /// </summary>
    private void CheckHour()
    {
        // The time-change setting only gates the filter transitions; the clock itself keeps
        // running.
        if (!this.isTimeChange)
        {
            return;
        }

        // Exact comparison of the time of day: this matches when the game time hits 21:00 on any
        // day.
        if (this.gametime.TimeOfDay.CompareTo(this.sunsetTime.TimeOfDay) == 0 && !this.isSunset)
        {
            this.timeComponent.SunsetStart();
            this.isSunset = true;
            return;
        }
        else if (this.gametime.TimeOfDay.CompareTo(this.sunsetTime.TimeOfDay) != 0 && this.isSunset && this.isSunsetStartEnd &&
             this.gametime.Hour == EveningTime)
        {
            //SunSetから暗くなる途中
            this.timeComponent.NightStart();
            this.isSunset = false;
            this.isNight = true;
            // Clearing the end flag means a later sunset must report completion again before night
            // can start.
            this.isSunsetStartEnd = false;
            return;
        }
        else if (this.gametime.Hour == MorningTime && this.isNight)
        {
            //深夜を越えたら
            this.timeComponent.Stop(TimeFilterComponent.TimeFilterKind.NightFilter);
            this.isNight = false;
            return;
        }
    }

    /// <summary>
    /// Sunsets the start end.
    /// </summary>
    private void SunsetStartEnd()
    {
        // Called back by the time filter component when its sunset animation signals start or end.
        this.isSunsetStartEnd = true;
    }

    /// <summary>
    /// Checks the visible.
    /// </summary>
    public void CheckVisible()
    {
        // Visibility checks are only raised on request, never from Update.
        if (this.actionCheckVisible != null)
        {
            this.actionCheckVisible();
        }
    }
}
