/*
 * Holds a looping list of playback steps for IRModeSoundManager announcements and tracks whether
 * one is playing. Each Add overload wraps its sound in an action that sets isPlaying, plays the
 * clip through PlayAnnounce, and clears the flag in the completion callback. Multi-clip steps
 * chain their clips, so each clip starts from the previous one's callback. Play stops any running
 * step and runs the current one; Next advances and wraps to the first; First rewinds.
 */
using UnityEngine;
using Fenvilor.Sound;

//音の再生管理クラス
public class SoundPlayList
{
    //単純だがlistで管理
    private Element current;
    private Element first;
    private Element last;

    //入れた内容を再生したか
    private bool isPlaying;

    private IRModeSoundManager soundPlayerManager;

    private class Element
    {
        public Element Next;
        public System.Action Play;
    }

    public SoundPlayList(IRModeSoundManager soundPlayerManager)
    {
        this.soundPlayerManager = soundPlayerManager;
    }

    public void AddData(params AudioClip[] clips)
    {
        System.Action init = () =>
        {
            isPlaying = false;
        };

        // The chain is built back to front, so each clip's callback is the action for the next
        // clip. For clips A, B the result plays A, then on A's completion plays B, then clears
        // isPlaying. With no clips, the step only clears the flag.
        for( int i = clips.Length - 1; i >= 0; i--)
        {
            // sound is a new local on each iteration, so every closure keeps its own clip.
            SoundData sound = SoundData.CreateSe(clips[i]);
            System.Action before = init;
            init = () =>
            {
                isPlaying = true;
                soundPlayerManager.PlayAnnounce(sound.Clip, before);
            };
        }
        AddData(init);
    }

    public void AddData(SoundData data)
    {
        AddData(() =>
        {
            isPlaying = true;
            soundPlayerManager.PlayAnnounce(data.Clip, () =>
            {
                isPlaying = false;
            });
        });
    }

    public void AddData(AudioClip clip)
    {
        SoundData data = SoundData.CreateSe(clip);

        AddData(data);
    }

    public void AddData(System.Action action)
    {
        Element element = new Element();
        // The first element becomes current, first and last. Later elements are appended, and
        // adding never moves current.
        if (current == null)
        {
            current = element;
            first = current;
            last = current;
        }
        else
        {
            last.Next = element;
            last = element;
        }
        element.Play = action;
    }

    public void AddDataFunc(System.Func<AudioClip> func)
    {
        AddData(() =>
        {
            // The clip is fetched from func when the step plays, not when it is added.
            SoundData data = SoundData.CreateSe(func());
            isPlaying = true;
            soundPlayerManager.PlayAnnounce(data.Clip, () =>
            {
                isPlaying = false;
            });
        });
    }

    public void AddDataFuncClips(System.Func<AudioClip[]> func)
    {
        AddData(() =>
        {
            // The same back-to-front chain as the params overload, but built from the clips func
            // returns at play time.
            AudioClip[] clips = func();
            System.Action init = () =>
            {
                isPlaying = false;
            };

            for (int i = clips.Length - 1; i >= 0; i--)
            {
                SoundData sound = SoundData.CreateSe(clips[i]);
                System.Action before = init;
                init = () =>
                {
                    isPlaying = true;
                    soundPlayerManager.PlayAnnounce(sound.Clip, before);
                };
            }
            init();
        });
    }

    public void Next()
    {
        // After the last element the list wraps to first, so on a one-element list Next stays put.
        // Needs at least one element.
        Element next = current.Next;
        if (next == null)
        {
            next = first;
        }
        current = next;
    }

    public void First()
    {
        current = first;
    }

    public void Play()
    {
        // Stopping first cuts off a step that is still playing before the current one starts.
        // Needs at least one element.
        Stop();
        current.Play();
    }

    public void Stop()
    {
        // StopAnnounce is called only while a step is marked as playing.
        if (!isPlaying) { return; }
        soundPlayerManager.StopAnnounce();
        isPlaying = false;
    }

    //何かが再生されているか
    public bool IsPlaying()
    {
        return isPlaying;
    }
}
