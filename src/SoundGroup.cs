/*
 * Maps the twelve tone buttons to announcement playlists for one scene of the mode. A subclass
 * builds its lists in the constructor with CreateList and stores them through SetLists; after that
 * each PlayDtmf call plays the current entry of its list and advances it. Buttons 0, 1, 4, 5, 6, 9
 * and KM are empty in every group, and so is SP when given null. Every list is made with the one
 * IRModeSoundManager passed in, so Stop silences whatever that manager is playing.
 */
using UnityEngine;

/// <summary>
/// 機関士モードの各場面(出発・走行・停車)のアナウンスボタン。場面で使うボタンの再生リストを鳴らし、
/// 使わないボタンは何もしない
/// </summary>
public class SoundGroup
{
    protected IRModeSoundManager soundPlayerManager;

    /// <summary>
    /// A null list makes its button do nothing; DepartureSoundGroup and BrakeSoundGroup pass null
    /// for dtmfSP.
    /// </summary>
    private SoundPlayList dtmf2;
    private SoundPlayList dtmf3;
    private SoundPlayList dtmf7;
    private SoundPlayList dtmf8;
    private SoundPlayList dtmfSP;

    public SoundGroup(IRModeSoundManager soundPlayerManager)
    {
        this.soundPlayerManager = soundPlayerManager;
    }

    /// <summary>
    /// A list of the clips under SoundExt, played one after the other; each press plays the next list
    /// entry.
    /// </summary>
    protected SoundPlayList CreateList(params string[][] entries)
    {
        // Each list plays through the same manager this group was given, so all of a group's
        // buttons share one announcement at a time.
        SoundPlayList list = new SoundPlayList(soundPlayerManager);
        foreach (string[] files in entries)
        {
            AudioClip[] clips = new AudioClip[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                // The name is a path under a Resources folder, e.g. "dep_2a" loads
                // SoundExt/dep_2a.
                clips[i] = Resources.Load<AudioClip>("SoundExt/" + files[i]);
            }
            list.AddData(clips);
        }
        return list;
    }

    protected void SetLists(SoundPlayList dtmf2, SoundPlayList dtmf3, SoundPlayList dtmf7, SoundPlayList dtmf8, SoundPlayList dtmfSP)
    {
        this.dtmf2 = dtmf2;
        this.dtmf3 = dtmf3;
        this.dtmf7 = dtmf7;
        this.dtmf8 = dtmf8;
        this.dtmfSP = dtmfSP;
    }

    private static void PlayNext(SoundPlayList list)
    {
        if (list == null)
        {
            return;
        }
        // Plays first and advances after, so the next press gets the following entry: Departure's
        // 2 button plays dep_2a on its first press and dep_2b on its second.
        list.Play();
        list.Next();
    }

    public void PlayDtmf0() { }
    public void PlayDtmf1() { }
    public void PlayDtmf2() { PlayNext(dtmf2); }
    public void PlayDtmf3() { PlayNext(dtmf3); }
    public void PlayDtmf4() { }
    public void PlayDtmf5() { }
    public void PlayDtmf6() { }
    public void PlayDtmf7() { PlayNext(dtmf7); }
    public void PlayDtmf8() { PlayNext(dtmf8); }
    public void PlayDtmf9() { }
    public void PlayDtmfKM() { }
    public void PlayDtmfSP() { PlayNext(dtmfSP); }

    public void Stop()
    {
        // Also drops the manager's pending end callback, so it is never called for the
        // announcement cut off here.
        soundPlayerManager.StopAnnounce();
    }
}

/// <summary>
/// 出発前: 2 発車ベル、3 ドア閉め、7 車内案内、8 発車合図
/// </summary>
public class DepartureSoundGroup : SoundGroup
{
    public DepartureSoundGroup(IRModeSoundManager soundPlayerManager) : base(soundPlayerManager)
    {
        // Argument order follows SetLists: buttons 2, 3, 7, 8, then SP.
        SetLists(CreateList(new[] { "dep_2a" }, new[] { "dep_2b" }), CreateList(new[] { "dep_3" }),
            CreateList(new[] { "chime02a", "dep_7" }), CreateList(new[] { "dep_8" }), null);
    }
}

/// <summary>
/// 走行中: 2 車内放送、3 警笛、7 案内、8 乗り換え案内、# 次の停車駅。PlayNextAnnounce は終着前の案内
/// </summary>
public class RunSoundGroup : SoundGroup
{
    private SoundPlayList nextAnnounce;

    public RunSoundGroup(IRModeSoundManager soundPlayerManager) : base(soundPlayerManager)
    {
        SetLists(CreateList(new[] { "chime02a", "run_2a" }, new[] { "chime02a", "run_2b" }), CreateList(new[] { "run_3" }),
            CreateList(new[] { "chime02a", "run_7" }), CreateList(new[] { "chime02a", "run_8" }), CreateList(new[] { "chime02a", "run_sp" }));
        nextAnnounce = CreateList(new[] { "chime02a", "run_last" });
    }

    public void PlayNextAnnounce()
    {
        // Calls Play without Next, so unlike PlayNext it never advances this list.
        nextAnnounce.Play();
    }
}

/// <summary>
/// 停車: 2 到着案内、3 ドア開け、7 忘れ物注意、8 乗り換え案内
/// </summary>
public class BrakeSoundGroup : SoundGroup
{
    public BrakeSoundGroup(IRModeSoundManager soundPlayerManager) : base(soundPlayerManager)
    {
        SetLists(CreateList(new[] { "chime02a", "stop_2" }), CreateList(new[] { "stop_3" }),
            CreateList(new[] { "chime02a", "stop_7" }), CreateList(new[] { "chime02a", "stop_8" }), null);
    }
}
