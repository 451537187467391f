using System;
using UnityEngine;
using Fenvilor.Udp;

/// <summary>
/// Video record manager.
/// </summary>
public class VideoRecordManager
{
    /// <summary>
    /// The movie start time.
    /// </summary>
    private DateTime movieStartTime = DateTime.MinValue;

    /// <summary>
    /// カメラ映像録画最大時間（秒）
    /// </summary>
    private static readonly int MovieRecTimerLimit = 600;

    /// <summary>
    /// Video record helper.
    /// </summary>
    private VideoRecordHelper videoRecordHelper;

    /// <summary>
    /// The rec animator.
    /// </summary>
    private Animator recAnimator;

    /// <summary>
    /// The rec view.
    /// </summary>
    private RecordButtonView recView;

    /// <summary>
    /// The frame count.
    /// </summary>
    private int frameCount;

    /// <summary>
    /// The game time of the last written frame.
    /// </summary>
    private float recordTimer;

    /// <summary>
    /// Initializes a new instance of the <see cref="VideoRecordManager"/> class.
    /// </summary>
    public VideoRecordManager()
    {
        this.videoRecordHelper = new VideoRecordHelper();
        // The handler runs for every UDP packet and is never removed, so each new instance adds
        // another subscription to the shared UdpHelper.
        UdpHelper.Instance.OnRecieved += (bytes) =>
        {
            // Frames arriving within about 35 ms (game time) of the last written one are dropped,
            // capping writes at roughly 28 per second.
            if (Time.time - this.recordTimer < 0.035f)
            {
                return;
            }

            this.recordTimer = Time.time;

            this.videoRecordHelper.WriteRecord(bytes);
        };
    }

    /// <summary>
    /// Checks the record timer.
    /// </summary>
    /// <returns><c>true</c>, if record timer was checked, <c>false</c> otherwise.</returns>
    public bool CheckRecordTimer()
    {
        if (!this.videoRecordHelper.IsRecording)
        {
            return false;
        }

        // 録画開始を検知できてなくて、ここで捕らえる.
        if (this.movieStartTime == DateTime.MinValue)
        {
            this.movieStartTime = DateTime.Now;
        }

        //録画時間
        TimeSpan dts = DateTime.Now - this.movieStartTime;

        //タイマー表示用.
        DateTime dt = new DateTime(dts.Ticks);
        var label = dt.ToString("mm:ss");
        this.recView.SetTime(label);

        // At the 600-second limit recording is stopped and the toggle turned off; true lets the
        // caller re-enable the dream door.
        if (dts.TotalSeconds >= MovieRecTimerLimit)
        {
            this.RecMovieStop();
            this.recAnimator.SetBool("RecRampSwitch", false);
            this.recView.IsOn = false;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ons the change movie.
    /// </summary>
    /// <returns><c>true</c>, if change movie was oned, <c>false</c> otherwise.</returns>
    /// <param name="togglebutton">Togglebutton.</param>
    public bool OnChangeMovie(RecordButtonView togglebutton)
    {
        // The first toggle passed in is cached along with its Animator; later calls read IsOn from
        // the cached view, not from the argument.
        if (this.recView == null)
        {
            this.recAnimator = togglebutton.gameObject.GetComponentInChildren<Animator>();
            this.recView = togglebutton;
        }

        var flag = this.recView.IsOn;
        this.frameCount = 0;
        this.recordTimer = 0;

        if (flag)
        {
            // Clearing the start time lets CheckRecordTimer stamp the real start once recording is
            // active.
            this.movieStartTime = DateTime.MinValue;
            // A recorder that fails to open leaves the button, lamp and alert off.
            flag = this.videoRecordHelper.InitRecord();
            this.recView.IsOn = flag;
            if (flag)
            {
                this.AlertSE();
            }
        }
        else
        {
            this.videoRecordHelper.CloseRecord();
            this.movieStartTime = DateTime.MinValue;
            this.frameCount = 0;
        }

        this.recAnimator.SetBool("RecRampSwitch", flag);

        return flag;
    }

    /// <summary>
    /// Sends the record cmd.
    /// </summary>
    /// <param name="buttonview">Buttonview.</param>
    public void SendRecordCmd(RecordButtonView buttonview)
    {
        // Does nothing until OnChangeMovie has cached a record view; the argument is not used.
        if (this.recView == null)
        {
            return;
        }

        if (this.recView.IsOn)
        {
            this.videoRecordHelper.SendRecordStart();
        }
        else
        {
            this.videoRecordHelper.SendRecordStop();
        }
    }

    /// <summary>
    /// Recs the movie stop.
    /// </summary>
    public void RecMovieStop()
    {
        // Safe to call repeatedly: it returns early when nothing is recording.
        if (!this.videoRecordHelper.IsRecording)
        {
            return;
        }

        if (this.recView != null)
        {
            this.recView.IsOn = false;
        }

        // recAnimator is used here without a null check, so OnChangeMovie must have run before
        // recording can be active.
        this.recAnimator.SetBool("RecRampSwitch", false);
        this.videoRecordHelper.CloseRecord();
        this.movieStartTime = DateTime.MinValue;
        this.frameCount = 0;
        this.recordTimer = 0;
    }

    /// <summary>
    /// Records the destroy.
    /// </summary>
    public void RecordDestroy()
    {
        this.videoRecordHelper.Destroy();
    }

    /// <summary>
    /// Alert SE.
    /// </summary>
    private void AlertSE()
    {
        // The alert sound is only played on Android; other platforms record silently.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Android 5 and later use the Play entry point; older versions use AlertPlay.
        if (OSVersion.Version() >= 5)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("jp.co.evnetec.plarailwifi.lib.RecordAlert"))
            {
                jc.CallStatic("Play", new object[] { });
            }
        }
        else
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("jp.co.evnetec.plarailwifi.lib.RecordAlert"))
            {
                jc.CallStatic("AlertPlay");
            }
        }
    }
}
