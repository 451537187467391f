using UnityEngine;

public class BgmManager
{
    private static BgmManager instance;
    private AudioSource source;

    private BgmManager() { }

    public static BgmManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new BgmManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Play, IsPlaying and Stop need SetAudioSource to have run first; HaveAudioSource tells
    /// whether one is set.
    /// </summary>
    public bool IsPlaying()
    {
        return source.isPlaying;
    }

    public void Play()
    {
        source.Play();
    }

    public void SetAudioSource(AudioSource source)
    {
        this.source = source;
        // Keeps the music playing across scene loads.
        GameObject.DontDestroyOnLoad(source);
    }

    public bool HaveAudioSource()
    {
        return source != null;
    }

    public void Stop()
    {
        source.Stop();
        // Removes the component and clears the reference, so HaveAudioSource reports false until a
        // new source is set.
        GameObject.Destroy(source);
        source = null;
    }
}
