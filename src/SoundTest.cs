/*
 * Test buttons. OnClickPlay cycles through the serialized sounds via SoundManager,
 * OnClickPlayForSource plays the current sound on a plain AudioSource, and OnClickMic toggles the
 * microphone on a RemoteControllerObserver.
 */
using UnityEngine;
using Fenvilor.Sound;
using System.Collections.Generic;

public class SoundTest : MonoBehaviour
{
    [SerializeField]
    private List<SE> sounds;

    [SerializeField]
    private AudioSource source;

    [SerializeField]
    private RemoteControllerObserver remoteController;

    private int soundsIdx = 0;
    private SoundPlayInfo info = null;
    private bool rcActive = true;

    public void OnClickPlay()
    {
        SoundManager mgr = SoundManager.Instance;
        // info is null when Play found no free slot, and then the stop is skipped.
        if (info != null && mgr.IsPlaying(info))
        {
            mgr.Stop(info, 0f);
        }

        info = mgr.Play(sounds[soundsIdx]);
        // Wraps to 0 after the last entry: with three sounds, the index goes 0, 1, 2, 0.
        soundsIdx++;
        if (soundsIdx == sounds.Count)
        {
            soundsIdx = 0;
        }
    }

    public void OnClickPlayForSource()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        // Uses the index without advancing it, so this plays the sound OnClickPlay would play
        // next.
        source.clip = sounds[soundsIdx].Clip;
        source.Play();
    }

    public void OnClickMic()
    {
        // With no observer assigned, the first click only creates one. rcActive is not flipped, so
        // the next click stops the mic.
        if (remoteController == null)
        {
            GameObject obj = new GameObject("obj");
            remoteController = obj.AddComponent<RemoteControllerObserver>();
            return;
        }

        if (rcActive)
        {
            remoteController.MicStop();
        }
        else
        {
            remoteController.MicStart();
        }
        rcActive = !rcActive;
    }
}
