using System;
using UnityEngine;

/// <summary>
/// Weather manager.
/// </summary>
public class WeatherManager
{
    /// <summary>
    /// The weather duration.
    /// </summary>
    private const float WeatherDuration = 30f;

    /// <summary>
    /// The weather interval.
    /// </summary>
    private const float WeatherInterval = 30f;

    /// <summary>
    /// StringのEventHandler.
    /// </summary>
    private Action<string> actionWeatherChange;

    /// <summary>
    /// stringのActinListener.
    /// </summary>
    public event Action<string> ActionWeatherChange
    {
        add { this.actionWeatherChange += value; }
        remove { this.actionWeatherChange -= value; }
    }

    /// <summary>
    /// Action.
    /// </summary>
    private Action actionCheckVisible;

    /// <summary>
    /// Action.
    /// </summary>
    public event Action ActionCheckVisible
    {
        add { this.actionCheckVisible += value; }
        remove { this.actionCheckVisible -= value; }
    }

    /// <summary>
    /// Weather comp.
    /// </summary>
    private WeatherComponent weatherComponent;

    /// <summary>
    /// State.
    /// </summary>
    private WeatherState state;

    /// <summary>
    /// Before state.
    /// </summary>
    private WeatherState beforeState;

    /// <summary>
    /// The interval timer.
    /// </summary>
    private float intervalTimer;

    /// <summary>
    /// Is weather change.
    /// </summary>
    private bool isWeatherEnable = true;

    /// <summary>
    /// The input manager.
    /// </summary>
    private ControllModeInputManager inputManager;

    /// <summary>
    /// WeatherState.
    /// </summary>
    private enum WeatherState
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// あめ
        /// </summary>
        Rain,

        /// <summary>
        /// ゆき
        /// </summary>
        Snow,

        /// <summary>
        /// きり
        /// </summary>
        Fog,

        /// <summary>
        /// かみなり
        /// </summary>
        Thunder,
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WeatherManager"/> class.
    /// </summary>
    /// <param name="comp">Comp.</param>
    public WeatherManager(WeatherComponent comp, ControllModeInputManager manager)
    {
        this.weatherComponent = comp;
        this.state = WeatherState.None;
        this.beforeState = WeatherState.None;
        // The interval starts full, so the first random weather comes after 30 seconds, not at
        // once.
        this.intervalTimer = WeatherInterval;
        this.inputManager = manager;

        //天気変更なしの場合
        if (PlayerData.Instance.GetWeatherChange() == PlayerData.SwitchSelect.OFF)
        {
            // With weather change off, no random weather is ever chosen.
            this.isWeatherEnable = false;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        this.WeatherRandomChange();
    }

    /// <summary>
    /// Weathers the random change.
    /// </summary>
    private void WeatherRandomChange()
    {
        if (!this.isWeatherEnable)
        {
            return;
        }

        //アクティブなら終了
        if (this.weatherComponent.IsActive)
        {
            return;
        }

        // Once the effect ends, state falls back to None, and a "clear" change is raised only if
        // the previous state was not already None.
        this.beforeState = this.state;
        this.state = WeatherState.None;
        if (this.beforeState != this.state)
        {
            this.ChangeState();
        }

        if (this.intervalTimer > 0)
        {
            // Counts down one frame at a time; the draw happens on the first frame the timer is at
            // or below zero.
            this.intervalTimer -= Time.deltaTime;
            return;
        }

        //ランダムで天気判定
        var random = UnityEngine.Random.Range(0, 4);
        var randomstate = new WeatherState[] {
            WeatherState.Rain,
            WeatherState.Snow,
            WeatherState.Fog,
            WeatherState.Thunder,
        };

        this.state = randomstate[random];
        this.ChangeState();
        // The next countdown is only used after this effect finishes, because the active check
        // above returns first.
        this.intervalTimer = WeatherInterval;
    }

    /// <summary>
    /// Changes the state.
    /// </summary>
    private void ChangeState()
    {
        // None falls through the switch, so only the "clear" label is sent and no effect is
        // started.
        var changestr = "はれ";
        switch (this.state)
        {
            case WeatherState.Rain:
                // The current gear is passed so the effect can match the train's speed from the
                // start.
                this.weatherComponent.Rain(WeatherDuration, this.inputManager.CurrentGear);
                changestr = "あめ";
                break;
            case WeatherState.Fog:
                this.weatherComponent.Fog(WeatherDuration, this.inputManager.CurrentGear);
                changestr = "きり";
                break;
            case WeatherState.Snow:
                this.weatherComponent.Snow(WeatherDuration, this.inputManager.CurrentGear);
                changestr = "ゆき";
                break;
            case WeatherState.Thunder:
                this.weatherComponent.Thunder(WeatherDuration, this.inputManager.CurrentGear);
                changestr = "かみなり";
                break;
        }

        if (this.actionWeatherChange != null)
        {
            this.actionWeatherChange(changestr);
        }
    }

    /// <summary>
    /// Gears the change.
    /// </summary>
    /// <param name="gear">Gear.</param>
    public void GearChange(ControllModeInputManager.Gear gear)
    {
        // Gear changes are passed on even when weather change is off.
        this.weatherComponent.GearChange(gear);
    }

    /// <summary>
    /// Cameras the change.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    public void CameraChange(bool flag)
    {
        this.weatherComponent.CameraChange(flag);
    }

    /// <summary>
    /// Checks the visible.
    /// </summary>
    public void CheckVisible()
    {
        if (this.actionCheckVisible != null)
        {
            this.actionCheckVisible();
        }
    }

    /// <summary>
    /// Adds the listener.
    /// 天気変更リスナ追加
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddListener(Action<string> act)
    {
        this.ActionWeatherChange += act;
    }

    /// <summary>
    /// Adds the check visible listener.
    /// 表示リスナ追加.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddCheckVisibleListener(Action act)
    {
        this.ActionCheckVisible += act;
    }
}
