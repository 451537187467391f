// Stand-in for Unity's Microphone: one device, hearing the mono 16-bit WAV named by FENVILOR_MIC_WAV
// (silence without it and after its end). The WAV starts sounding when the microphone is first
// started in a run and goes on in game time; while recording, each frame writes the samples heard
// since the last into the recording clip (looping round it), and the position advances with them.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Microphone
    {
        const string Device = "Microphone";

        static float[] s_Heard;          // the WAV's samples, mono
        static int s_HeardRate;
        static float s_HeardStart = -1f; // game time at which the WAV starts sounding
        static AudioClip s_Clip;         // the clip being recorded into, null when not recording
        static bool s_Loop;
        static float s_StartTime;
        static long s_Written;           // samples recorded since Start

        public static string[] devices { get { return new[] { Device }; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName)) { Debug.LogError("Microphone: no device " + deviceName); return null; }
            if (s_HeardStart < 0f) Listen();
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Loop = loop;
            s_StartTime = Time.time;
            s_Written = 0;
            Engine.Print("microphone started");
            return s_Clip;
        }

        public static void End(string deviceName)
        {
            if (!IsRecording(deviceName)) return;
            s_Clip = null;
            Engine.Print("microphone ended");
        }

        public static bool IsRecording(string deviceName) { return IsDevice(deviceName) && s_Clip != null; }

        public static int GetPosition(string deviceName)
        {
            return IsRecording(deviceName) ? (int)(s_Written % s_Clip.samples) : 0;
        }

        static bool IsDevice(string deviceName) { return string.IsNullOrEmpty(deviceName) || deviceName == Device; }

        static void Listen()
        {
            s_HeardStart = Time.time;
            string file = Environment.GetEnvironmentVariable("FENVILOR_MIC_WAV");
            if (string.IsNullOrEmpty(file)) return;
            if (!File.Exists(file)) { Debug.LogError("Microphone: no file " + file); return; }
            AudioClip wav = Wav.Read(file);
            if (wav == null) return;
            var all = new float[wav.samples * wav.channels];
            wav.GetData(all, 0);
            s_Heard = new float[wav.samples];
            for (int i = 0; i < s_Heard.Length; i++) s_Heard[i] = all[i * wav.channels];
            s_HeardRate = wav.frequency;
        }

        /// <summary>Called by the player each frame, after the clock moved on.</summary>
        internal static void Advance()
        {
            if (s_Clip == null) return;
            int length = s_Clip.samples, rate = s_Clip.frequency;
            long due = (long)((Time.time - s_StartTime) * (double)rate);
            if (!s_Loop) due = Math.Min(due, length);
            if (due <= s_Written) return;
            long from = Math.Max(s_Written, due - length);
            var data = new float[due - from];
            for (int i = 0; i < data.Length; i++)
            {
                double t = s_StartTime - s_HeardStart + (from + i) / (double)rate;
                long k = (long)(t * s_HeardRate);
                data[i] = s_Heard != null && k >= 0 && k < s_Heard.Length ? s_Heard[k] : 0f;
            }
            // SetData wraps round the clip's end.
            s_Clip.SetData(data, (int)(from % length));
            s_Written = due;
            if (!s_Loop && due >= length) End(null);
        }

        internal static void Reset()
        {
            s_Clip = null;
            s_Heard = null;
            s_HeardStart = -1f;
        }
    }
}
