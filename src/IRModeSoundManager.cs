using System;
using UnityEngine;

/// <summary>
/// 機関士モードのアナウンス再生。一度に一つだけ鳴らし、鳴り終わったら呼び出し元に知らせる
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class IRModeSoundManager : MonoBehaviour
{
    private AudioSource source;
    private Action onEnd;
    private bool isPlaying;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = false;
    }

    private void Update()
    {
        if (!isPlaying || source.isPlaying)
        {
            return;
        }
        // The listener may start the next announcement at once, so it is taken before the call.
        isPlaying = false;
        Action end = onEnd;
        onEnd = null;
        if (end != null)
        {
            end();
        }
    }

    /// <summary>
    /// The one playing is replaced without its end being told.
    /// </summary>
    public void PlayAnnounce(AudioClip clip, Action onEnd)
    {
        source.Stop();
        source.clip = clip;
        source.Play();
        this.onEnd = onEnd;
        isPlaying = true;
    }

    public void StopAnnounce()
    {
        source.Stop();
        onEnd = null;
        isPlaying = false;
    }

    public bool IsPlayingAnnounce()
    {
        return isPlaying;
    }
}
