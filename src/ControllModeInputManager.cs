/*
 * Turns keypad tones and on-screen inputs into train control. Each DTMF pad code from the tone
 * helper's OnTrig event, and each Input passed to OnInput, goes to a handler. The handler updates
 * the gear, light or camera state, sends a one-byte command over UDP and then raises the matching
 * change event. Gear input is ignored until IsGearInputEnable is set true. SleepChecker must be
 * assigned before Back, Slow or Fast is handled, because those paths call it without a null check.
 * A tapflag of true still applies the gear or camera command but raises no change event.
 */
using System;
using Fenvilor.DTMF;
using Fenvilor.Udp;
using UnityEngine;

public class ControllModeInputManager {
    /// <summary>
    /// The gear commands are explicit consecutive bytes from 0x72 to 0x75, in the order Fast, Back,
    /// Slow, Stop. They are matched to Gear values in OnGearChange, not taken from the enum order.
    /// </summary>
    const byte CmdGearFast = 0x72; //114
    const byte CmdGearBack = 0x73; //115
    const byte CmdGearSlow = 0x74; //116
    const byte CmdGearStop = 0x75; //117
    const byte CmdLightOn = 0x00;
    const byte CmdLightOff = 0x00;
    const byte CmdWhisle = 0x00;

    /// <summary>
    /// Starts on the driver camera, so light and whistle inputs work from the start. Both are
    /// ignored while the other camera is active.
    /// </summary>
    bool isDriverCamera = true;
    bool isLightOn;
    /// <summary>
    /// ライト変更通知
    /// </summary>
    public event Action<bool> OnLightChanged;
    /// <summary>
    /// カメラ変更通知
    /// </summary>
    public event Action<bool> OnCameraChanged;
    /// <summary>
    /// ギア変更通知
    /// </summary>
    public event Action<Gear> OnGearChanged;

    /// <summary>
    /// 警笛通知
    /// </summary>
    public event Action OnWhisled;

    /// <summary>
    /// 停止時に走行チェックを開始を依頼する通知
    /// </summary>
    public event Action ActionSleepCheckerStart;

    public enum Gear {
        Back,
        Stop,
        Slow,
        Fast,
    }

    public enum Input {
        GearBack,
        GearStop,
        GearSlow,
        GearFast,
        Light,
        Whisle,
        ChangeCamera,
    }

    /// <summary>
    /// Starts as Stop, which decides whether the first Back request is sent at once or after a Stop
    /// command.
    /// </summary>
    Gear currentGear = Gear.Stop;

    /// <summary>
    /// Stays false until a caller enables it, and until then every gear input does nothing. Light,
    /// whistle and camera inputs do not check it.
    /// </summary>
    bool isGearInputEnable = false;

    TrainSleepChecker sleepChecker;

    /// <summary>
    /// Subscribes to the shared tone helper's trigger event; nothing in this class unsubscribes.
    /// </summary>
    public ControllModeInputManager() {
        DTMFHelper.Instance.OnTrig += OnTrig;
    }

    public bool IsLightOn {
        get {
            return isLightOn;
        }
    }

    public bool IsDriverCamera {
        get {
            return isDriverCamera;
        }
    }

    public Gear CurrentGear {
        get {
            return currentGear;
        }
    }

    public bool IsGearInputEnable {
        set {
            isGearInputEnable = value;
        }
    }

    public TrainSleepChecker SleepChecker {
        set {
            sleepChecker = value;
        }
    }

    /// <summary>
    /// Pad mapping: 1 is Back, 4 Stop, 5 Slow, 6 Fast, 2 or 9 whistle, 0 or 3 camera, and 8 or SP
    /// light. Pad 7, KM and any other code do nothing. Keypad input never passes tapflag, so every
    /// change it makes raises its event.
    /// </summary>
    void OnTrig(goDTMFAnalysis.ePadCode padCode) {
        switch(padCode) {
            case goDTMFAnalysis.ePadCode.Pad1:
                OnGearBack();
                break;

            case goDTMFAnalysis.ePadCode.Pad9:
            case goDTMFAnalysis.ePadCode.Pad2:
                OnWhisle();
                break;

            case goDTMFAnalysis.ePadCode.Pad0:
            case goDTMFAnalysis.ePadCode.Pad3:
                OnChangeCamera();
                break;

            case goDTMFAnalysis.ePadCode.Pad4:
                OnGearStop();
                break;

            case goDTMFAnalysis.ePadCode.Pad5:
                OnGearSlow();
                break;

            case goDTMFAnalysis.ePadCode.Pad6:
                OnGearFast();
                break;

            case goDTMFAnalysis.ePadCode.Pad7:
                break;

            case goDTMFAnalysis.ePadCode.Pad8:
                OnLight();
                break;

            case goDTMFAnalysis.ePadCode.PadSP:
                OnLight();
                break;

            case goDTMFAnalysis.ePadCode.PadKM:
            default:
                break;
        }
    }

    void OnGearBack(bool tapflag = false) {
        OnGearChange(Gear.Back, tapflag);
    }

    void OnGearStop(bool tapflag = false) {
        OnGearChange(Gear.Stop, tapflag);
    }

    void OnGearSlow(bool tapflag = false) {
        OnGearChange(Gear.Slow, tapflag);
    }

    void OnGearFast(bool tapflag = false) {
        OnGearChange(Gear.Fast, tapflag);
    }

    /// <summary>
    /// The command for the requested gear is sent before currentGear is updated, so inside the
    /// switch currentGear still holds the previous gear.
    /// </summary>
    void OnGearChange(Gear gear, bool tapflag = false) {
        if(!isGearInputEnable) {
            return;
        }

        switch(gear) {
            case Gear.Back:
                // Reversing from a moving gear first sends Stop. In its completion callback the
                // code waits half a second and sends Back only if currentGear is still Back, so
                // picking another gear during the wait drops the reverse. From Stop, Back is sent
                // at once.
                sleepChecker.StopSleepCheck();
                if(currentGear == Gear.Stop) {
                    UdpHelper.Instance.SendCmd(CmdGearBack, UdpHelper.DefaultPort);
                } else {
                    UdpHelper.Instance.SendCmd(CmdGearStop, UdpHelper.DefaultPort, () => {
                        UdpHelper.Instance.Wait(0.5f, () => {
                            if(currentGear == Gear.Back) {
                                UdpHelper.Instance.SendCmd(CmdGearBack, UdpHelper.DefaultPort);
                            }
                        });
                    });
                }
                break;

            case Gear.Stop:
                // A reverse wait that still fires later sends nothing, because currentGear is set
                // to this gear below and its Back check fails.
                UdpHelper.Instance.CancelWait();
                UdpHelper.Instance.SendCmd(CmdGearStop, UdpHelper.DefaultPort);
                // Stopping asks listeners to start the sleep check through
                // ActionSleepCheckerStart. Back, Slow and Fast stop it directly on sleepChecker.
                StartSleepCheck();
                break;

            case Gear.Slow:
                UdpHelper.Instance.CancelWait();
                UdpHelper.Instance.SendCmd(CmdGearSlow, UdpHelper.DefaultPort);
                sleepChecker.StopSleepCheck();
                break;

            case Gear.Fast:
                UdpHelper.Instance.CancelWait();
                UdpHelper.Instance.SendCmd(CmdGearFast, UdpHelper.DefaultPort);
                sleepChecker.StopSleepCheck();
                break;
        }

        // Set even when tapflag is true, so a tap changes the state without notifying listeners.
        currentGear = gear;

        // For example, OnInput(Input.GearSlow, true) sends the Slow command and sets CurrentGear
        // to Slow, but raises no OnGearChanged.
        if(tapflag) {
            return;
        }

        if(OnGearChanged != null) {
            OnGearChanged(currentGear);
        }
    }

    /// <summary>
    /// Toggles only the local flag and raises the event; no UDP command is sent for the light.
    /// </summary>
    void OnLight() {
        if(!isDriverCamera) {
            return;
        }

        isLightOn = !isLightOn;

        if(OnLightChanged != null) {
            OnLightChanged(isLightOn);
        }
    }

    /// <summary>
    /// Like the light, ignored unless the driver camera is active. Otherwise it sends the whistle
    /// command and then raises OnWhisled.
    /// </summary>
    void OnWhisle() {
        if(!isDriverCamera) {
            return;
        }
        UdpHelper.Instance.SendCmd(CmdWhisle, UdpHelper.DefaultPort);

        if(OnWhisled != null) {
            OnWhisled();
        }
    }

    /// <summary>
    /// With tapflag true the camera is not toggled: the command for the current camera is sent
    /// again and no event is raised. Otherwise the view flips. For example, from the driver camera
    /// (true) it sends SendCmdCameraB and OnCameraChanged reports false.
    /// </summary>
    void OnChangeCamera(bool tapflag = false) {
        if(tapflag) {
            if(isDriverCamera) {
                UdpHelper.Instance.SendCmdCameraA();
            } else {
                UdpHelper.Instance.SendCmdCameraB();
            }

            return;
        }

        isDriverCamera = !isDriverCamera;
        if(isDriverCamera) {
            UdpHelper.Instance.SendCmdCameraA();
        } else {
            UdpHelper.Instance.SendCmdCameraB();
        }

        if(OnCameraChanged != null && !tapflag) {
            OnCameraChanged(isDriverCamera);
        }
    }

    /// <summary>
    /// Entry point for on-screen controls. tapflag is passed on only to the gear and camera
    /// handlers; light and whistle ignore it.
    /// </summary>
    public void OnInput(Input input, bool tapflag = false) {
        switch(input) {
            case Input.GearBack:
                OnGearBack(tapflag);
                break;

            case Input.GearStop:
                OnGearStop(tapflag);
                break;

            case Input.GearSlow:
                OnGearSlow(tapflag);
                break;

            case Input.GearFast:
                OnGearFast(tapflag);
                break;

            case Input.Light:
                OnLight();
                break;

            case Input.Whisle:
                OnWhisle();
                break;

            case Input.ChangeCamera:
                OnChangeCamera(tapflag);
                break;
        }
    }

    /// <summary>
    /// 外部から操作で停止扱いにする時に利用する
    /// 数値上は停止だけど進む場合があるので注意されたし
    /// </summary>
    public void ChangeGearToStop() {
        // Only overwrites the stored gear: no command is sent, no event is raised and the sleep
        // check is not started. The next Back request is then sent directly, as if from Stop.
        currentGear = Gear.Stop;
    }

    /// <summary>
    /// Raises ActionSleepCheckerStart, or does nothing when no listener is attached. The Stop path
    /// of OnGearChange also calls it.
    /// </summary>
    public void StartSleepCheck() {
        if(ActionSleepCheckerStart != null) {
            ActionSleepCheckerStart();
        }
    }
}
