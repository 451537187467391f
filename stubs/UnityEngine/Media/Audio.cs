// Stand-in for Unity's audio: nothing is heard; an AudioSource plays its clip in game time (isPlaying
// until the clip's length, loop, pitch, pause, delay, one-shots) and a clip holds its samples.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                m_Data = new float[lengthSamples * channels]
            };
        }

        /// <summary>Copies samples from offsetSamples on, wrapping round the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            lock (m_Data)
            {
                if (m_Data.Length == 0) return false;
                for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            lock (m_Data)
            {
                if (m_Data.Length == 0) return false;
                for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            }
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;

        bool m_Playing;
        bool m_Paused;
        float m_StartTime;     // game time at which position 0 plays
        float m_PausedAt;
        float m_OneShotEnd = -1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        /// <summary>
        /// The position is worked out from the start time times the current pitch, so changing
        /// pitch while playing also moves time, which Unity does not do.
        /// </summary>
        float Position { get { return (Time.time - m_StartTime) * pitch; } }

        public bool isPlaying
        {
            get
            {
                if (m_OneShotEnd > Time.time) return true;
                if (!m_Playing || m_Clip == null || m_Paused) return false;
                return loop || Position < m_Clip.length;
            }
        }

        public float time
        {
            get
            {
                if (m_Clip == null || m_Clip.length <= 0) return 0f;
                if (m_Paused) return m_PausedAt;
                if (!m_Playing) return 0f;
                float p = Math.Max(0f, Position);
                return loop ? p % m_Clip.length : Math.Min(p, m_Clip.length);
            }
            set
            {
                if (m_Paused) m_PausedAt = value;
                else m_StartTime = Time.time - value / Math.Max(0.01f, pitch);
            }
        }

        /// <summary>After Pause, Play resumes where the clip stopped.</summary>
        public void Play()
        {
            if (m_Paused) { UnPause(); return; }
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void PlayDelayed(float delay)
        {
            m_Paused = false;
            m_Playing = true;
            m_StartTime = Time.time + delay;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale has no effect here; the clip only sets how long isPlaying stays true.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length / Math.Max(0.01f, pitch));
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = -1f;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PausedAt = time;
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartTime = Time.time - m_PausedAt / Math.Max(0.01f, pitch);
        }

        internal override void EngineAwake()
        {
            if (playOnAwake && enabled && m_Clip != null) Play();
        }
    }
}
