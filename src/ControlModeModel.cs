using System;
using UnityEngine;
using Fenvilor.Sound;
using Fenvilor.Udp;

/// <summary>
/// Control mode model.
/// </summary>
public class ControlModeModel
{
    /// <summary>
    /// The gear value back.
    /// </summary>
    public const int GearValueBack = 3;

    /// <summary>
    /// The gear value stop.
    /// </summary>
    public const int GearValueStop = 2;

    /// <summary>
    /// The gear value slow.
    /// </summary>
    public const int GearValueSlow = 1;

    /// <summary>
    /// The gear value fast.
    /// </summary>
    public const int GearValueFast = 0;


    /// <summary>
    /// カメラ切り替えのEventHandler.
    /// </summary>
    private Action<bool> actionCameraChange;

    /// <summary>
    /// カメラ切り変え時のActionListener.
    /// trueなら運転席カメラに変わる
    /// </summary>
    public event Action<bool> ActionCameraChange
    {
        add { this.actionCameraChange += value; }
        remove { this.actionCameraChange -= value; }
    }

    /// <summary>
    /// 入力装置切り替えEventHandler.
    /// </summary>
    private Action<int> actionLeverChange;

    /// <summary>
    /// 入力装置切り替え時のActionListener.
    /// Listenerで切り替え描画を行っているためUpdate以外で表示変更する際はActionLeverChangeの引数をIntで送る.
    /// </summary>
    public event Action<int> ActionLeverChange
    {
        add { this.actionLeverChange += value; }
        remove { this.actionLeverChange -= value; }
    }

    /// <summary>
    /// 照明ONのActionEventHandler.
    /// </summary>
    private Action<bool> actionLightChange;

    /// <summary>
    /// 照明ONのActionListener.
    /// </summary>
    public event Action<bool> ActionLightChange
    {
        add { this.actionLightChange += value; }
        remove { this.actionLightChange -= value; }
    }

    /// <summary>
    /// 寝ているポップアップのActionEventHandler.
    /// </summary>
    private Action actionClosedSleepPopup;

    /// <summary>
    /// 寝ているポップアップのActionListener.
    /// </summary>
    public event Action OnClosedSleepPopup
    {
        add { this.actionClosedSleepPopup += value; }
        remove { this.actionClosedSleepPopup -= value; }
    }

    /// <summary>
    /// ビデオ録画EventHandler.
    /// </summary>
    private Action actionMovieRecord;

    /// <summary>
    /// ビデオ録画ActionListener.
    /// </summary>
    public event Action ActionMovieRecord
    {
        add { this.actionMovieRecord += value; }
        remove { this.actionMovieRecord -= value; }
    }

    /// <summary>
    /// Input manager.
    /// </summary>
    private ControllModeInputManager inputManager;

    /// <summary>
    /// Weather manager.
    /// </summary>
    private WeatherManager weatherManager;

    /// <summary>
    /// Time manager.
    /// </summary>
    private TimeChangeManager timeManager;

    /// <summary>
    /// Dream manager.
    /// </summary>
    private DreamDoorManager dreamManager;

    /// <summary>
    /// Meter manager.
    /// </summary>
    private SpeedMeterManager meterManager;

    /// <summary>
    /// Record manager.
    /// </summary>
    private VideoRecordManager recordManager;

    /// <summary>
    /// 汽笛音SE.
    /// </summary>
    private SoundData hornSESoundData;

    /// <summary>
    /// 各ボタン音SE.
    /// </summary>
    private SoundData clickSoundData;

    /// <summary>
    /// 走行音SE.
    /// </summary>
    private DriverSoundComponent driveSEComp;

    /// <summary>
    /// 照明点灯.
    /// </summary>
    private bool isLightOn;

    /// <summary>
    /// 終了ダイアログ表示中.
    /// </summary>
    private bool isBackDialogOpen;

    /// <summary>
    /// 運転席カメラオブジェクト.
    /// </summary>
    private GameObject driverCamera;

    /// <summary>
    /// 窓カメラオブジェクト.
    /// </summary>
    private GameObject windowCamera;

    /// <summary>
    /// 運転席カメラ切り替えフラグ.
    /// </summary>
    private bool isDriverCamera;

    /// <summary>
    /// 電車切り返し時のアニメーター.
    /// </summary>
    private Animator driverCameraAnim;

    /// <summary>
    /// The sleep checker.
    /// </summary>
    private TrainSleepChecker sleepChecker;

    /// <summary>
    /// Initializes a new instance of the <see cref="ControlModeModel"/> class.
    /// </summary>
    public ControlModeModel(Animator driverAnim)
    {
        this.driverCameraAnim = driverAnim;
        // The scene must contain these named objects; GameObject.Find returns null otherwise and
        // the constructor fails.
        GameObject particleComp = GameObject.Find("ParticleObject").gameObject;

        //タイムフィルタ用コンポーネント取得
        GameObject timeFilterObj = GameObject.Find("TimeFilterObject").gameObject;

        //入力manager
        this.inputManager = new ControllModeInputManager();
        // The input manager must exist before the other managers, since the weather manager reads
        // its current gear.
        this.inputManager.OnCameraChanged += this.ChangeCamera;
        this.inputManager.ActionSleepCheckerStart += this.StartSleepCheck;

        //フラグ管理manager
        this.dreamManager = new DreamDoorManager(particleComp, timeFilterObj);
        this.weatherManager = new WeatherManager(particleComp.GetComponent<WeatherComponent>(), this.inputManager);
        this.timeManager = new TimeChangeManager(timeFilterObj.GetComponent<TimeFilterComponent>());
        this.meterManager = new SpeedMeterManager();
        this.recordManager = new VideoRecordManager();

        //入力からマネージャーへの登録
        this.inputManager.OnGearChanged += this.weatherManager.GearChange;
        this.inputManager.OnGearChanged += this.dreamManager.GearChange;
        this.inputManager.OnGearChanged += this.meterManager.GearChange;

        //照明
        this.inputManager.OnLightChanged += this.OnLightChange;

        //音
        this.inputManager.OnWhisled += this.SoundHorn;
        this.SoundInit();

        this.driverCamera = GameObject.Find("DriverCamera").gameObject;
        this.windowCamera = GameObject.Find("WindowCamera").gameObject;

        //カメラ切替時の天気描画処理の設定
        this.ActionCameraChange += this.weatherManager.CameraChange;
    }

    /// <summary>
    /// Sets the sleep checker.
    /// </summary>
    /// <value>The sleep checker.</value>
    public TrainSleepChecker SleepChecker
    {
        set
        {
            this.sleepChecker = value;
        }
    }
   
    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        //動画終了がきたか
        if (this.recordManager.CheckRecordTimer())
        {
            this.dreamManager.IsDreamDoorEnabled = true;
        }

        //ドリームドア実行中にギヤ入力しない
        this.inputManager.IsGearInputEnable = !this.dreamManager.IsDreamDoorStart;
		// While the exit dialog is open, the dream door, weather, clock and speed meter are all
		// paused.
		if (this.isBackDialogOpen) 
		{
			return;
		}

        this.dreamManager.Update();
        this.weatherManager.Update();
        this.timeManager.Update();
        this.meterManager.Update();
    }
	/// <summary>
	/// Adds the action dream door start listener.
	/// </summary>
	/// <param name="act">Act.</param>
	public void AddActionDreamDoorStartListener(Action act)
    {
        this.dreamManager.AddActionDreamDoorStartListener(act);
    }

    /// <summary>
    /// Adds the action dream door end listener.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddActionDreamDoorEndListener(Action act)
    {
        this.dreamManager.AddActionDreamDoorEndListener(act);
    }

    /// <summary>
    /// Adds the action play movie listener.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddActoinPlayMovieListener(Action<string> act)
    {
        this.dreamManager.AddActionPlayMovieListener(act);
    }

    /// <summary>
    /// Adds the action stop movie listener.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddActionStopMovieListener(Action act)
    {
        this.dreamManager.AddActionStopMovieListener(act);
    }

    /// <summary>
    /// Stops the movie.
    /// </summary>
    public void StopMovie()
    {
        this.dreamManager.StopMovie();
    }

    /// <summary>
    /// Warps the remove.
    /// </summary>
    public void WarpRemove()
    {
        this.dreamManager.WarpRemove();
    }

    /// <summary>
    /// Adds the action time zone listener.
    /// </summary>
    /// <param name="action">Action.</param>
    public void AddActionTimeZoneListener(Action<string> action)
    {
        this.timeManager.AddActionListener(action);
    }

    /// <summary>
    /// Adds the time check visible listener.
    /// </summary>
    /// <param name="act">Act.</param>
    public void AddActionCheckVisibleListener(Action act)
    {
        this.timeManager.AddCheckVisibleListener(act);
    }

    /// <summary>
    /// Times the display check visible.
    /// </summary>
    public void TimeDisplayCheckVisible()
    {
        this.timeManager.CheckVisible();
    }

    /// <summary>
    /// Changes the lever value.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <param name="seflag">If set to <c>true</c> seflag.</param>
    public void ChangeLeverValue(int value, bool seflag = true)
    {
        var input = this.GetGearInput(value);
        // false marks a lever drag; OnTapLever passes true for a tap on the same input.
        this.inputManager.OnInput(input, false);

        if (seflag)
        {
            this.DriverSE(input);
        }

        // The raw lever value (0 fast, 1 slow, 2 stop, 3 back) goes to listeners so the lever
        // graphic can be redrawn outside Update.
        this.InvokeLeverChange(value);
    }

    /// <summary>
    /// Gets the gear input.
    /// </summary>
    /// <returns>The gear input.</returns>
    /// <param name="value">Value.</param>
    private ControllModeInputManager.Input GetGearInput(int value)
    {
        // Unknown values fall back to GearStop without touching the sleep checker.
        ControllModeInputManager.Input input = ControllModeInputManager.Input.GearStop;
        switch (value)
        {
            case GearValueFast:
                input = ControllModeInputManager.Input.GearFast;
                // The sleep checker must be set before any gear input; here it is used without a
                // null check.
                this.sleepChecker.StopSleepCheck();
                break;
            case GearValueSlow:
                input = ControllModeInputManager.Input.GearSlow;
                this.sleepChecker.StopSleepCheck();
                break;	
            case GearValueStop:
                input = ControllModeInputManager.Input.GearStop;
                // Stopping the train starts the sleep timer; every moving gear cancels it.
                this.StartSleepCheck();
                break;
            case GearValueBack:
                input = ControllModeInputManager.Input.GearBack;
                this.sleepChecker.StopSleepCheck();
                break;
        }

        return input;
    }

    /// <summary>
    /// レバー切り替え
    /// </summary>
    /// <param name="value">Value.</param>
    private void InvokeLeverChange(int value)
    {
        if (this.actionLeverChange != null)
        {
            this.actionLeverChange(value);
        }
    }

    /// <summary>
    /// Ons the tap lever.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnTapLever(int value)
    {
        var input = this.GetGearInput(value);
        this.inputManager.OnInput(input, true);
    }

    /// <summary>
    /// Cameras the init.
    /// </summary>
    public void CameraInit()
    {
        // Forces the driver camera on at start and tells listeners, whatever the earlier state
        // was.
        this.isDriverCamera = true;
        this.SetDriverCamera();

        if (this.actionCameraChange != null)
        {
            this.actionCameraChange(true);
        }
    }

    /// <summary>
    /// On change camera.（カメラ切り替えボタンを動かしたらきた）
    /// </summary>
    public void OnChangeCamera()
    {
        this.inputManager.OnInput(ControllModeInputManager.Input.ChangeCamera, false);
    }

    /// <summary>
    /// Ons the tap camera.(カメラ切替ボタンを押したらきた)
    /// </summary>
    public void OnTapCamera()
    {
        this.inputManager.OnInput(ControllModeInputManager.Input.ChangeCamera, true);
    }

    /// <summary>
    /// Changes the camera.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    private void ChangeCamera(bool flag)
    {
        if (this.actionCameraChange != null)
        {
            this.actionCameraChange(flag);
        }

        // The animator follows the input manager's camera flag, while the objects follow this
        // model's own flag, which is toggled after; the two must stay in step.
        this.driverCameraAnim.SetBool("CameraChange", !this.inputManager.IsDriverCamera);
        this.SoundClick();
        // Leaving the driver camera turns the cab light off for display; the isLightOn setting
        // itself is kept.
        this.LightChangeCamera(flag);
        this.isDriverCamera = !this.isDriverCamera;
        this.SetDriverCamera();
    }

    /// <summary>
    /// Sets the driver camera.
    /// </summary>
    private void SetDriverCamera()
    {
        this.driverCamera.SetActive(this.isDriverCamera);
        this.windowCamera.SetActive(!this.isDriverCamera);
        this.dreamManager.IsDriverCamera = this.isDriverCamera;
    }

    /// <summary>
    /// Ons the change movie.
    /// </summary>
    /// <param name="buttonview">Buttonview.</param>
    public void OnChangeMovie(RecordButtonView buttonview)
    {
        var isRecording = buttonview.IsOn;
        // In mascon mode, tone output is stopped before recording starts.
        if (PlayerData.Instance.GetMasconMode() == PlayerData.SwitchSelect.ON)
        {
            if (isRecording)
            {
                Fenvilor.DTMF.DTMFHelper.Instance.Stop();
            }
        }

        // The record manager reads IsOn from its cached view; its result decides the dream door,
        // while the local flag decides the dialog.
        var isRecorded = this.recordManager.OnChangeMovie(buttonview);

        //ビデオに録画中(isrecording)ならドリームドアに入らない
        this.dreamManager.IsDreamDoorEnabled = !isRecorded;
        this.SoundClick();

        //ビデオ録画中のみ録画ダイアログ
        if (isRecording)
        {
            if (this.actionMovieRecord != null)
            {
                this.actionMovieRecord();
            }
        }
    }

    /// <summary>
    /// Ons the tap movie.
    /// </summary>
    /// <param name="buttonview">Buttonview.</param>
    public void OnTapMovie(RecordButtonView buttonview)
    {
        this.recordManager.SendRecordCmd(buttonview);
    }

    /// <summary>
    /// Recs the movie stop.
    /// </summary>
    public void RecMovieStop()
    {
        this.recordManager.RecMovieStop();
    }

    /// <summary>
    /// Resets the record manager.
    /// </summary>
    public void ResetRecordManager()
    {
        // A fresh manager adds another UDP subscription and leaves the old record view uncached
        // until the next toggle.
        this.recordManager = new VideoRecordManager();
    }

    /// <summary>
    /// Sounds the init.
    /// </summary>
    private void SoundInit()
    {
        this.hornSESoundData = new SoundData(SoundType.SE);
        // Clips are loaded by resource path; a missing clip leaves Clip null.
        this.hornSESoundData.Clip = Resources.Load<AudioClip>("Sound/23");

        this.clickSoundData = new SoundData(SoundType.SE);
        this.clickSoundData.Clip = Resources.Load<AudioClip>("Sound/31");

        this.driveSEComp = GameObject.Find("DriveSE").GetComponent<DriverSoundComponent>();
    }

    /// <summary>
    /// Soundしている.
    /// </summary>
    public void SoundHorn()
    {
        SoundManager.Instance.Play(this.hornSESoundData, null);
    }

    /// <summary>
    /// Soundしている.
    /// </summary>
    public void SoundClick()
    {
        SoundManager.Instance.Play(this.clickSoundData, null);
    }

    /// <summary>
    /// 車輪のガタガタを再生.
    /// </summary>
    /// <param name="input">Input.</param>
    private void DriverSE(ControllModeInputManager.Input input)
    {
        // Stop plays its own sound; back shares the slow sound with slow.
        if (input == ControllModeInputManager.Input.GearStop)
        {
            this.driveSEComp.PlayStopSE();
            return;
        }

        if (input == ControllModeInputManager.Input.GearFast)
        {
            this.driveSEComp.PlayFastSE();
        }
        else
        {
            this.driveSEComp.PlaySlowSE();
        }
    }

    /// <summary>
    /// Ons the light change.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    public void OnLightChange(bool flag= true)
    {
        // The flag argument is ignored; every call toggles the light.
        this.isLightOn = !this.isLightOn;
        this.ActionLight(this.isLightOn);
        this.SoundClick();
    }

    /// <summary>
    /// Lights the change camera.
    /// </summary>
    /// <param name="isDriver">If set to <c>true</c> is driver.</param>
    public void LightChangeCamera(bool isDriver)
    {
        if (!isDriver)
        {
            this.ActionLight(false);
            return;
        }

        if (this.isLightOn)
        {
            this.ActionLight(true);
        }
    }

    /// <summary>
    /// Actions the light.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    private void ActionLight(bool flag)
    {
        if (this.actionLightChange != null)
        {
            this.actionLightChange(flag);
        }
    }

    /// <summary>
    /// 照明がオンなら点ける（見えないから）
    /// </summary>
    public void CheckLightOn()
    {
        if (!this.isLightOn)
        {
            return;
        }

        // The stored light state is kept, but it is only shown from the driver camera.
        if (!this.isDriverCamera)
        {
            this.ActionLight(false);
            return;
        }

        this.ActionLight(this.isLightOn);
    }

    /// <summary>
    /// Backs the panel open.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    public void BackPanelOpen(bool flag)
    {
        this.isBackDialogOpen = flag;
    }

    /// <summary>
    /// Adds the speed meter listener.
    /// </summary>
    /// <param name="action">Action.</param>
    public void AddSpeedMeterListener(Action<float, float> action)
    {
        this.meterManager.AddListener(action);
    }

    /// <summary>
    /// Adds the action weather listener.
    /// </summary>
    /// <param name="action">Action.</param>
    public void AddActionWeatherListener(Action<string> action)
    {
        this.weatherManager.AddListener(action);
    }

    /// <summary>
    /// Adds the action weather visible listener.
    /// </summary>
    /// <param name="action">Action.</param>
    public void AddActionWeatherVisibleListener(Action action)
    {
        this.weatherManager.AddCheckVisibleListener(action);
    }

    /// <summary>
    /// Weathers the display check visible.
    /// </summary>
    public void WeatherDisplayCheckVisible()
    {
        this.weatherManager.CheckVisible();
    }

    /// <summary>
    /// Is the driving camera.
    /// </summary>
    /// <returns><c>true</c>, if driving camera was ised, <c>false</c> otherwise.</returns>
    public bool IsDrivingCamera()
    {
        return this.inputManager.IsDriverCamera;
    }

    /// <summary>
    /// Starts the sleep check.
    /// </summary>
    public void StartSleepCheck()
    {
        // When the sleep timer fires, recording is stopped before the sleep popup is raised.
        this.sleepChecker.StartSleepCheck(
            () =>
            {
                this.RecMovieStop();

                //アプリを寝かせる
                if (this.actionClosedSleepPopup != null)
                {
                    this.actionClosedSleepPopup();
                }
            });
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    public void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            // When paused the train is stopped, recording closed and the link dropped, in that
            // order, then listeners are told the lever is on stop.
            this.inputManager.ChangeGearToStop();
            this.RecMovieStop();
            UdpHelper.Instance.Disconnect(null, null);
            this.InvokeLeverChange(GearValueStop);
        }
        else
        {
            // On resume a new record manager is made, since the old one's recording was closed on
            // pause.
            this.ResetRecordManager();
        }
    }

    /// <summary>
    /// Sets the input manager sleep checker.
    /// </summary>
    /// <param name="checker">Checker.</param>
    public void SetInputManagerSleepChecker(TrainSleepChecker checker)
    {
        this.inputManager.SleepChecker = checker;
    }
}
