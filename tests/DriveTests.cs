using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Devices;
using Fenvilor.Udp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fenvilor.Tests
{
    /// <summary>The drive scene ControlMode with the train in real time: link, lever, camera, tones, recording, back.</summary>
    public class DriveTests
    {
        /// <summary>ControlMode on the train's address, with the options given as PlayerPrefs ("\"Mascon\": 1").</summary>
        internal static App Drive(string prefs = "", bool fast = true, params string[] env)
        {
            string device = App.NewDevice();
            string dir = Path.Combine(device, "Android", "data", "com.fenvilor.app", "shared_prefs");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "com.fenvilor.app.playerprefs.json"), "{" + prefs + "}");
            return new App(Scenes.ControlMode, device, fast, env.Concat(new[] { "FENVILOR_TRAIN_HOST=127.0.0.2" }).ToArray());
        }


        internal static float Speed()
        {
            float z = App.Find("Needle").transform.localEulerAngles.z;
            return (120f - (z > 180f ? z - 360f : z)) / 2.4f;
        }

        internal static string Playing(App app) { return app.Show().Split('\n').First(l => l.Contains("DriveSE")); }

        [Fact]
        public void TheLinkShowsTheCameraAPicturePauseStopsAndClosesItResumeReconnects()
        {
            using (var train = new Train())
            using (var app = Drive(fast: false))
            {
                app.Do("wait 0.8", "slide Lever 1", "wait 0.2");
                Assert.Equal(2, train.Count(UdpHelper.CmdChangeDriverCamera));
                Assert.Equal(1, train.Count(UdpHelper.CmdTransferStart));
                Assert.Contains(App.Picture("CameraImage").width, new[] { 32, 48 });

                train.Clear();
                app.Do("pause", "wait 0.3");
                Assert.Equal(1, train.Count(UdpHelper.CmdGearStop));
                Assert.Equal(2f, App.Find("Lever").GetComponent<Slider>().value);
                byte[] last = App.Picture("CameraImage").EncodedBytes;

                app.Do("resume", "wait 0.8");
                Assert.Equal(1, train.Count(UdpHelper.CmdTransferStart));
                Assert.NotSame(last, App.Picture("CameraImage").EncodedBytes);
            }
        }

        [Fact]
        public void TheLeverSendsItsGearsPlaysTheirSoundsAndMovesTheMeterAndBackWaitsForTheStop()
        {
            using (var train = new Train())
            using (var app = Drive(fast: false))
            {
                app.Do("wait 0.5", "slide Lever 0", "wait 2.3");
                Assert.Equal(1, train.Count(UdpHelper.CmdGearFast));
                Assert.Contains("playing drive_fast", Playing(app));
                Assert.Equal(100f, Speed(), 0);

                app.Do("tap Lever", "slide Lever 1", "wait 0.2");
                Assert.Equal(2, train.Count(UdpHelper.CmdGearFast));
                Assert.Equal(1, train.Count(UdpHelper.CmdGearSlow));
                Assert.Contains("playing drive_slow", Playing(app));
                Assert.InRange(Speed(), 85f, 95f);

                int stops = train.Count(UdpHelper.CmdGearStop);
                app.Do("slide Lever 3", "wait 0.2");
                Assert.Equal(0, train.Count(UdpHelper.CmdGearBack));
                app.Do("wait 0.5");
                DateTime back = train.Times(UdpHelper.CmdGearBack).Single();
                Assert.InRange((back - train.Times(UdpHelper.CmdGearStop).Skip(stops).Single()).TotalSeconds, 0.4, 0.8);

                // Back from moving, then another gear within the half second: no back.
                app.Do("slide Lever 0", "slide Lever 3", "wait 0.2", "slide Lever 1", "wait 0.6");
                Assert.Equal(1, train.Count(UdpHelper.CmdGearBack));
                app.Do("slide Lever 2", "wait 0.1");
                Assert.Contains("playing drive_stop", Playing(app));
            }
        }

        [Fact]
        public void TheCameraSwitchChangesCameraAndCockpitATapResendsTheLightShowsOnlyFromTheDriverAndTheHornSounds()
        {
            using (var train = new Train())
            using (var app = Drive(fast: false))
            {
                app.Do("wait 0.5", "tap LightButton", "tap CameraButton", "wait 0.2");
                Assert.Equal(3, train.Count(UdpHelper.CmdChangeDriverCamera));
                Assert.NotNull(App.Find("LightImage"));

                app.Do("slide CameraButton 1", "wait 0.2");
                Assert.Equal(1, train.Count(UdpHelper.CmdChangeAudienceCamera));
                Assert.True(App.Find("CameraButton").GetComponent<Animator>().GetBool("CameraChange"));
                string shown = app.Show();
                Assert.Contains("WindowCamera", shown);
                Assert.Contains("WindowSheet", shown);
                foreach (string hidden in new[] { "DriverCamera", "cockpitImage", "LightButton", "LightImage" }) Assert.DoesNotContain(hidden, shown);

                app.Do("slide CameraButton 0", "wait 0.2", "tap HornButton", "wait 0.1");
                shown = app.Show();
                Assert.Equal(4, train.Count(UdpHelper.CmdChangeDriverCamera));
                Assert.Contains("LightImage", shown);
                Assert.Contains("[playing 23]", shown);
                Assert.False(App.Find("CameraButton").GetComponent<Animator>().GetBool("CameraChange"));
            }
        }

        [Fact]
        public void WithTheMasconOnTonesDriveTheTrainAndTheTouchControlsAreHidden()
        {
            string wav = Tones.Wav("- 500", "8 120", "- 300", "6 120", "- 1300", "5 120", "- 1300", "4 120", "- 1300", "1 120",
                "- 1300", "2 120", "- 300", "0 120", "- 300", "3 120", "- 300", "# 120");
            try
            {
                using (var train = new Train())
                using (var app = Drive("\"Mascon\": 1", false, "FENVILOR_MIC_WAV=" + wav))
                {
                    app.Do("wait 0.3");
                    string shown = app.Show();
                    foreach (string hidden in new[] { "Lever", "CameraButton", "HornButton", "LightButton" }) Assert.DoesNotContain(hidden, shown);
                    Assert.Contains("SpeedMeter", shown);

                    app.Do("wait 1");
                    Assert.NotNull(App.Find("LightImage"));
                    app.Do("wait 7");
                    foreach (byte cmd in new[] { UdpHelper.CmdGearFast, UdpHelper.CmdGearSlow, UdpHelper.CmdGearBack, (byte)0x00, UdpHelper.CmdChangeAudienceCamera })
                    {
                        Assert.True(train.Count(cmd) >= 1, "command " + cmd);
                    }
                    Assert.True(train.Count(UdpHelper.CmdGearStop) >= 2);
                    Assert.Equal(1, app.Count("OnTrig:Pad3"));
                    Assert.Null(App.Find("LightImage"));
                    Assert.NotNull(App.Find("DriverCamera"));
                }
            }
            finally { File.Delete(wav); }
        }

        static string RecordFolder(App app) { return Path.Combine(app.Device, "PRWCAM", DateTime.Now.ToString("yyyyMMdd")); }

        [Fact]
        public void RecordingWritesTheFramesConvertsThemWhenTurnedOffAndTellsTheTrain()
        {
            using (var train = new Train())
            using (var app = Drive("\"WifiConnect\": 1", false))
            {
                var frames = new List<byte[]>();
                app.Do("wait 0.5");
                UdpHelper.Instance.OnRecieved += f => frames.Add((byte[])f.Clone());
                // The press turns recording on and tells the train; the click resends the command.
                app.Do("tap MovieToggle", "wait 2.2");
                Assert.Equal(2, train.Count(UdpHelper.CmdRecordStart));
                Assert.True(app.Printed("android: record alert played"));
                Assert.Contains("RecTime \"00:02\"", app.Show());
                string avi = Directory.GetFiles(RecordFolder(app), "*.avi").Single();
                Assert.Matches("^\\d{14}\\.avi$", Path.GetFileName(avi));

                // The train's frames come 200 ms apart; one sent a frame (33 ms of game time) after the last is dropped.
                Engine.FastMode = true;
                int seen = frames.Count;
                while (frames.Count == seen) { Thread.Sleep(10); app.Do("wait 0.01"); }
                using (var client = new UdpClient())
                    foreach (var p in TrainDevice.Packetize(frames.Last())) client.Send(p, p.Length, "127.0.0.1", TrainDevice.FramePort);
                Thread.Sleep(20);
                app.Do("wait 0.01");
                Engine.FastMode = false;
                Assert.Equal(seen + 2, frames.Count);

                app.Do("tap MovieToggle");
                Assert.Contains("ConvertPanel", app.Show());
                Assert.DoesNotContain("RecTime", app.Show());
                app.Do("wait 0.9");
                Assert.DoesNotContain("ConvertPanel", app.Show());
                Assert.Equal(2, train.Count(UdpHelper.CmdRecordStop));
                string mp4 = Path.ChangeExtension(avi, ".mp4");
                Assert.False(File.Exists(avi));
                Assert.Contains(app.Lines, l => l.StartsWith("android: media scan") && l.EndsWith(Path.GetFileName(mp4)));
                Assert.True(seen >= 5);
                Assert.Equal(frames.Take(seen + 1).SelectMany(f => f).ToArray(), File.ReadAllBytes(mp4));
            }
        }

        [Fact]
        public void BackAsksNoStaysYesStopsTheTrainAndGoesToMenuOnceTheRecordingIsConverted()
        {
            using (var train = new Train())
            using (var app = Drive("\"WifiConnect\": 1", false))
            {
                app.Do("wait 0.5", "tap BackButton", "tap NoButton", "wait 0.2");
                Assert.Equal(Scenes.ControlMode, app.Scene);
                Assert.Null(App.Find("TemplatePopupCanvas(Clone)"));

                app.Do("tap MovieToggle", "wait 0.5", "tap BackButton", "tap YesButton", "wait 0.3");
                Assert.Equal(1, train.Count(UdpHelper.CmdTransferStop));
                Assert.True(train.Count(UdpHelper.CmdGearStop) >= 2);
                Assert.Contains("ConvertPanel", app.Show());
                Assert.Equal(Scenes.ControlMode, app.Scene);
                app.Do("wait 0.8");
                Assert.Equal(Scenes.Menu, app.Scene);
                Assert.Single(Directory.GetFiles(RecordFolder(app), "*.mp4"));
            }
        }
    }
}
