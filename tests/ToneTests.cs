using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Fenvilor.Tests
{
    public class ToneTests
    {
        const int Rate = 16000;

        static readonly Dictionary<char, int[]> Keys = new Dictionary<char, int[]>
        {
            { '1', new[] { 697, 1209 } }, { '5', new[] { 770, 1336 } }, { '8', new[] { 852, 1336 } },
            { '*', new[] { 941, 1209 } }, { '0', new[] { 941, 1336 } }, { '#', new[] { 941, 1477 } },
        };

        /// <summary>A mono 16-bit WAV of parts "KEY MS" (the key's two tones), "- MS" (silence) or "HZ MS" (one tone).</summary>
        static string Wav(params string[] parts)
        {
            var samples = new List<short>();
            foreach (string part in parts)
            {
                string[] p = part.Split(' ');
                int[] hz = p[0] == "-" ? new int[0] : p[0].Length == 1 ? Keys[p[0][0]] : new[] { int.Parse(p[0]) };
                int n = Rate * int.Parse(p[1]) / 1000;
                for (int i = 0; i < n; i++) samples.Add((short)(8000 * hz.Sum(f => Math.Sin(2 * Math.PI * f * i / Rate))));
            }
            string file = Path.Combine(Path.GetTempPath(), "fenvilor-tones-" + Guid.NewGuid().ToString("N") + ".wav");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Count * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples.Count * 2);
                foreach (short s in samples) w.Write(s);
            }
            return file;
        }

        static string[] Heard(params string[] parts)
        {
            string wav = Wav(parts);
            try
            {
                using (var app = new App("DTMFTest", env: "FENVILOR_MIC_WAV=" + wav))
                {
                    app.Do("wait 2");
                    return app.Lines.Where(l => l.StartsWith("OnTrig:")).ToArray();
                }
            }
            finally { File.Delete(wav); }
        }

        [Fact]
        public void DTMFTestLogsEachKeyOnceAsItsPadInOrder()
        {
            Assert.Equal(new[] { "OnTrig:Pad1", "OnTrig:Pad5", "OnTrig:PadKM", "OnTrig:PadSP", "OnTrig:Pad0" },
                Heard("- 200", "1 120", "- 80", "5 120", "- 80", "* 120", "- 80", "# 120", "- 80", "0 120"));
        }

        [Fact]
        public void SilenceAndSingleTonesLogNothing()
        {
            Assert.Empty(Heard("- 300", "770 300", "- 100", "1336 300", "- 100", "941 300"));
        }

        [Fact]
        public void AHeldKeyLogsOnceAndTheSameKeyAfterAGapOrAnotherKeyRightAfterLogsAgain()
        {
            Assert.Equal(new[] { "OnTrig:Pad5", "OnTrig:Pad5", "OnTrig:Pad8" }, Heard("- 100", "5 700", "- 100", "5 150", "8 150"));
        }

        [Fact]
        public void SoundTestPlaysTheListInTurnThenTheNextOnItsSourceAndTogglesTheMicrophone()
        {
            using (var app = new App("SoundTest"))
            {
                app.Do("tap PlayButton");
                Assert.Contains("SoundPlayer_0 [playing se1]", app.Show());
                app.Do("tap PlayButton", "tap PlayButton");
                Assert.Contains("SoundPlayer_0 [playing se3]", app.Show());
                app.Do("tap PlayButton");
                string shown = app.Show();
                Assert.Contains("SoundPlayer_0 [playing se1]", shown);
                Assert.DoesNotContain("se3", shown);

                app.Do("tap PlayForSourceButton");
                Assert.Contains("AudioSource [playing se2]", app.Show());

                app.Do("tap MicButton");
                Assert.NotNull(App.Find("obj").GetComponent<RemoteControllerObserver>());
                app.Do("tap MicButton");
                Assert.False(app.Printed("microphone"));
                app.Do("tap MicButton");
                Assert.True(app.Printed("microphone started"));
                app.Do("tap MicButton");
                Assert.True(app.Printed("microphone ended"));
            }
        }
    }
}
