using System;
using UnityEngine;

/// <summary>
/// Speed meter manager.
/// The needle eases toward the speed of the current gear; listeners get (current, target) every
/// update.
/// </summary>
public class SpeedMeterManager
{
    /// <summary>
    /// The needle's speed, in meter units per second.
    /// </summary>
    private const float NeedleSpeed = 50f;

    /// <summary>
    /// The meter's speed for each gear.
    /// </summary>
    private const float SpeedFast = 100f;
    private const float SpeedSlow = 50f;
    private const float SpeedBack = 30f;
    private const float SpeedStop = 0f;

    /// <summary>
    /// The speed the needle shows.
    /// </summary>
    private float current;

    /// <summary>
    /// The speed of the current gear.
    /// </summary>
    private float target;

    /// <summary>
    /// (current, target) のEventHandler.
    /// </summary>
    private Action<float, float> actionSpeedChange;

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        this.current = Mathf.MoveTowards(this.current, this.target, NeedleSpeed * Time.deltaTime);

        if (this.actionSpeedChange != null)
        {
            this.actionSpeedChange(this.current, this.target);
        }
    }

    /// <summary>
    /// Gears the change.
    /// </summary>
    /// <param name="gear">Gear.</param>
    public void GearChange(ControllModeInputManager.Gear gear)
    {
        switch (gear)
        {
            case ControllModeInputManager.Gear.Fast:
                this.target = SpeedFast;
                break;
            case ControllModeInputManager.Gear.Slow:
                this.target = SpeedSlow;
                break;
            case ControllModeInputManager.Gear.Back:
                this.target = SpeedBack;
                break;
            default:
                this.target = SpeedStop;
                break;
        }
    }

    /// <summary>
    /// Adds the listener.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddListener(Action<float, float> act)
    {
        this.actionSpeedChange += act;
    }
}
