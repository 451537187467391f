using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenvilor.Udp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenvilor.Tests
{
    public class ToneTests
    {

        /// <summary>
        /// Runs DTMFTest for 2 seconds on the given parts and returns its OnTrig lines in order;
        /// the WAV is removed even when the app or an assertion throws.
        /// </summary>
        static string[] Heard(params string[] parts)
        {
            string wav = Tones.Wav(parts);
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
            // The parts last 200 + 5 * 120 + 4 * 80 = 1120 ms, inside the 2-second wait; * and #
            // must come out as PadKM and PadSP.
            Assert.Equal(new[] { "OnTrig:Pad1", "OnTrig:Pad5", "OnTrig:PadKM", "OnTrig:PadSP", "OnTrig:Pad0" },
                Heard("- 200", "1 120", "- 80", "5 120", "- 80", "* 120", "- 80", "# 120", "- 80", "0 120"));
        }

        [Fact]
        public void SilenceAndSingleTonesLogNothing()
        {
            // Each tone here is one of a key's two frequencies, so a lone frequency must never
            // count as a key.
            Assert.Empty(Heard("- 300", "770 300", "- 100", "1336 300", "- 100", "941 300"));
        }

        [Fact]
        public void AHeldKeyLogsOnceAndTheSameKeyAfterAGapOrAnotherKeyRightAfterLogsAgain()
        {
            // A 700 ms hold of 5 gives one line, 5 again after a 100 ms gap gives a second, and 8
            // straight after 5 with no gap gives a third.
            Assert.Equal(new[] { "OnTrig:Pad5", "OnTrig:Pad5", "OnTrig:Pad8" }, Heard("- 100", "5 700", "- 100", "5 150", "8 150"));
        }

        [Fact]
        public void SoundTestPlaysTheListInTurnThenTheNextOnItsSourceAndTogglesTheMicrophone()
        {
            using (var app = new App("SoundTest"))
            {
                app.Do("tap PlayButton");
                Assert.Contains("SoundPlayer_0 [playing se1]", app.Show());
                // Taps two and three step on to se3; the tap after that must wrap back to se1 and
                // leave se3 off the display.
                app.Do("tap PlayButton", "tap PlayButton");
                Assert.Contains("SoundPlayer_0 [playing se3]", app.Show());
                app.Do("tap PlayButton");
                string shown = app.Show();
                Assert.Contains("SoundPlayer_0 [playing se1]", shown);
                Assert.DoesNotContain("se3", shown);

                app.Do("tap PlayForSourceButton");
                Assert.Contains("AudioSource [playing se2]", app.Show());

                // The first tap adds a RemoteControllerObserver to obj and the second prints
                // nothing about the microphone; only the third and fourth print that it started
                // and ended.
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

        static string[] Keys(App app) { return app.Lines.Where(l => l.StartsWith("OnTrig:")).ToArray(); }

        [Fact]
        public void UdpDtmfTestShowsTheTrainsFramesLogsTheKeysAndStopsBothOnPause()
        {
            string wav = Tones.Wav("- 300", "1 120", "- 80", "5 120");
            try
            {
                using (var train = new Train())
                using (var app = new App("UdpDtmfTest", null, false, "FENVILOR_TRAIN_HOST=127.0.0.2", "FENVILOR_MIC_WAV=" + wav))
                {
                    app.Do("tap ConnectButton", "tap StartReceiveButton");
                    train.Send(UdpHelper.CmdTransferStart);
                    app.Do("tap DtmfReadyButton", "tap DtmfRunButton", "wait 1");
                    // 32 and 48 are the widths of the train's two JPEGs, so either one means a
                    // train frame reached the Image.
                    Assert.Contains(App.Picture("Image").width, new[] { 32, 48 });
                    Assert.Equal(new[] { "OnTrig:Pad1", "OnTrig:Pad5" }, Keys(app));

                    app.Do("pause", "resume");
                    Assert.True(app.Printed("microphone ended"));
                    // Assert.Same compares array references, so after pause and resume no new
                    // frame may replace the picture's bytes.
                    byte[] last = App.Picture("Image").EncodedBytes;
                    app.Do("wait 0.6");
                    Assert.Same(last, App.Picture("Image").EncodedBytes);
                }
            }
            finally { File.Delete(wav); }
        }

        [Fact]
        public void UdpDtmfTest2ShowsTheTrainsFramesAndLogsTheKeys()
        {
            string wav = Tones.Wav("- 300", "8 120", "- 80", "0 120");
            try
            {
                using (var train = new Train())
                using (var app = new App("UdpDtmfTest2", null, false, "FENVILOR_TRAIN_HOST=127.0.0.2", "FENVILOR_MIC_WAV=" + wav))
                {
                    // No taps here: this scene must send exactly one transfer start by itself
                    // within a second.
                    app.Do("wait 1");
                    Assert.Equal(1, train.Count(UdpHelper.CmdTransferStart));
                    Assert.Contains(App.Picture("Image").width, new[] { 32, 48 });
                    Assert.Equal(new[] { "OnTrig:Pad8", "OnTrig:Pad0" }, Keys(app));
                }
            }
            finally { File.Delete(wav); }
        }
    }
}
