// Test helper: writes a WAV of controller tones (each key's two frequencies), single tones and silence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fenvilor.Tests
{
    internal static class Tones
    {
        const int Rate = 16000;

        /// <summary>
        /// A one-character part is looked up here, so a character not listed, such as 7 or 9,
        /// throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<char, int[]> Keys = new Dictionary<char, int[]>
        {
            { '1', new[] { 697, 1209 } }, { '2', new[] { 697, 1336 } }, { '3', new[] { 697, 1477 } },
            { '4', new[] { 770, 1209 } }, { '5', new[] { 770, 1336 } }, { '6', new[] { 770, 1477 } },
            { '8', new[] { 852, 1336 } },
            { '*', new[] { 941, 1209 } }, { '0', new[] { 941, 1336 } }, { '#', new[] { 941, 1477 } },
        };

        /// <summary>A mono 16-bit WAV of parts "KEY MS" (the key's two tones), "- MS" (silence) or "HZ MS" (one tone).</summary>
        public static string Wav(params string[] parts)
        {
            var samples = new List<short>();
            foreach (string part in parts)
            {
                string[] p = part.Split(' ');
                // A longer first field is parsed as one frequency, so "770 300" is a single 770 Hz
                // tone, not a key.
                int[] hz = p[0] == "-" ? new int[0] : p[0].Length == 1 ? Keys[p[0][0]] : new[] { int.Parse(p[0]) };
                // Milliseconds become samples: 120 ms gives 16000 * 120 / 1000 = 1920 samples.
                int n = Rate * int.Parse(p[1]) / 1000;
                // Each tone adds at most 8000, so a key's two tones peak at 16000 and stay inside
                // the short range.
                for (int i = 0; i < n; i++) samples.Add((short)(8000 * hz.Sum(f => Math.Sin(2 * Math.PI * f * i / Rate))));
            }
            // A GUID gives each call its own temp file; the caller deletes it.
            string file = Path.Combine(Path.GetTempPath(), "fenvilor-tones-" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // RIFF header: the chunk size is the 36 header bytes after it plus two bytes per
                // sample, followed by PCM format 1, one channel, the rate, Rate * 2 bytes per
                // second, block align 2 and 16 bits.
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Count * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples.Count * 2);
                foreach (short s in samples) w.Write(s);
            }
            return file;
        }
    }
}
