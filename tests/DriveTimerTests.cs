using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Fenvilor.Tests.DriveTests;

namespace Fenvilor.Tests
{
    /// <summary>The drive scene's timed effects in fast mode (the train's commands go nowhere): clock, weather, alerts, the dream door, the options.</summary>
    public class DriveTimerTests
    {
        /// <summary>
        /// Reads the first Text under the named view, so the shown label must be that view's first
        /// Text child.
        /// </summary>
        static string Label(string view) { return App.Find(view).GetComponentInChildren<Text>().text; }

        /// <summary>
        /// Matches anywhere in the Show() dump, so an object name such as TemplatePopupCanvas works
        /// as well as a dialog's text.
        /// </summary>
        static bool Dialog(App app, string text) { return app.Show().Contains(text); }

        [Fact]
        public void TheClockGoesFromNoonToSunsetAndNightAndARandomWeatherFollowsTheGearThenFades()
        {
            using (var app = Drive())
            {
                Transform weather = App.Find("ParticleObject").transform;
                // The weather starts clear with no particle children under ParticleObject.
                app.Do("slide Lever 0", "wait 1");
                Assert.Equal("昼", Label("TimeView"));
                Assert.Equal("はれ", Label("WeatherView"));
                Assert.Equal(0, weather.childCount);

                // By 31 s the clear weather has given way to one of four random kinds, drawn as
                // two particle systems.
                app.Do("wait 30");
                Assert.Contains(Label("WeatherView"), new[] { "あめ", "ゆき", "きり", "かみなり" });
                ParticleSystem[] particles = weather.GetComponentsInChildren<ParticleSystem>();
                Assert.Equal(2, particles.Length);
                // The particles' external force follows the lever: 50 at position 0 and -20 after
                // sliding to 3.
                Assert.All(particles, p => Assert.Equal(50f, p.externalForces.multiplier));
                app.Do("slide Lever 3");
                Assert.All(particles, p => Assert.Equal(-20f, p.externalForces.multiplier));

                // At 62 s the weather is clear again and its particle children are gone.
                app.Do("wait 31");
                Assert.Equal("はれ", Label("WeatherView"));
                Assert.Equal(0, weather.childCount);

                // At 84 s it is evening with the sunset filter fully opaque. At 113 s it is night,
                // and the night filter replaces the sunset one.
                app.Do("wait 22");
                Assert.Equal("夕方", Label("TimeView"));
                Assert.Equal(1f, App.Find("SunsetFilter").GetComponent<Image>().color.a);
                app.Do("wait 29");
                Assert.Equal("夜", Label("TimeView"));
                Assert.NotNull(App.Find("NightFilter"));
                Assert.Null(App.Find("SunsetFilter"));
            }
        }

        [Fact]
        public void WithTimeAndWeatherOffNeitherIsShownNorChanges()
        {
            using (var app = Drive("\"TimeChange\": 0, \"Weather\": 0"))
            {
                // 85 s is past the 84 s at which evening shows when the clock is on.
                app.Do("wait 85");
                string shown = app.Show();
                foreach (string hidden in new[] { "TimeView", "WeatherView", "SunsetFilter" }) Assert.DoesNotContain(hidden, shown);
                Assert.Equal(0, App.Find("ParticleObject").transform.childCount);
            }
        }

        [Fact]
        public void AfterTenMinutesPlayTheAlertStopsTheRecordingNoGoesOnYesStopsAndGoesToMenu()
        {
            using (var app = Drive("\"PlayTime\": 2, \"WifiConnect\": 1"))
            {
                // The alert comes after 599 s and by 601 s, and it stops the recording that the
                // toggle started.
                app.Do("slide Lever 1", "tap MovieToggle", "wait 599");
                Assert.False(Dialog(app, "TemplatePopupCanvas"));
                Assert.Contains("RecTime", app.Show());
                app.Do("wait 2");
                Assert.True(Dialog(app, "プレイ時間が10分を超えました。一度休憩しますか？"));
                Assert.DoesNotContain("RecTime", app.Show());

                // After No there is no alert for the next 300 s. The alert is back by 601 s, and
                // Yes sets the lever to 2 before the half-second move to Menu.
                app.Do("tap NoButton", "wait 300");
                Assert.False(Dialog(app, "TemplatePopupCanvas"));
                Assert.Equal(Scenes.ControlMode, app.Scene);
                app.Do("wait 301", "tap YesButton");
                Assert.Equal(2f, App.Find("Lever").GetComponent<Slider>().value);
                app.Do("wait 0.5");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void StoppedForFiveMinutesTheTrainSleepsAndClosingTheDialogGoesToMenuAGearRestartsTheCount()
        {
            using (var app = Drive())
            {
                // The count runs from the last lever move: 150 s at position 1 brings no dialog.
                // At position 2 there is nothing at 299 s and the dialog by 301 s.
                app.Do("wait 200", "slide Lever 1", "wait 150");
                Assert.False(Dialog(app, "TemplatePopupCanvas"));
                app.Do("slide Lever 2", "wait 299");
                Assert.False(Dialog(app, "TemplatePopupCanvas"));
                app.Do("wait 2");
                string shown = app.Show();
                Assert.Contains("電車がスリープしました", shown);
                // The sleep dialog offers only Yes.
                Assert.DoesNotContain("NoButton", shown);
                app.Do("tap YesButton", "wait 0.5");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        /// <summary>
        /// Writes eight pairs of the two JPEG frames, with 100 zero bytes between them, into the
        /// device folder as the only listed movie.
        /// </summary>
        static string Movie(App app)
        {
            string frames = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "frames");
            var bytes = new List<byte>();
            for (int i = 0; i < 8; i++)
            {
                bytes.AddRange(File.ReadAllBytes(Path.Combine(frames, "frame1.jpg")));
                bytes.AddRange(new byte[100]);
                bytes.AddRange(File.ReadAllBytes(Path.Combine(frames, "frame2.jpg")));
            }
            string path = Path.Combine(app.Device, "movie.mp4");
            File.WriteAllBytes(path, bytes.ToArray());
            MovieList.Instance.SetMovieList(new List<string> { path });
            return path;
        }

        /// <summary>
        /// The number of times this line was logged counts the stop commands sent.
        /// </summary>
        const string StopSent = "コマンド送信-----------:117   ,0";

        [Fact]
        public void TwentySecondsOfFastOpenTheDreamDoorWarpThenMovieWithoutGearInputThenAllComesBack()
        {
            // Mic input for the run is read from this WAV through the environment variable. The
            // finally block deletes it even when the test fails.
            string wav = Tones.Wav("- 300", "6 120", "- 21500", "4 120", "- 3000", "4 120");
            try
            {
                using (var app = Drive("\"Mascon\": 1, \"DreamDoor\": 1", true, "FENVILOR_MIC_WAV=" + wav))
                {
                    Movie(app);
                    // The dream door opens after 20 s and by 21 s, hiding the drive UI, camera
                    // image and filters.
                    app.Do("wait 20");
                    Assert.NotNull(App.Find("DriverUI"));
                    Assert.Null(App.Find("Warp"));

                    app.Do("wait 1");
                    string shown = app.Show();
                    Assert.Contains("Warp", shown);
                    foreach (string hidden in new[] { "DriverUI", "InfoUI", "CameraImage", "ParticleObject", "TimeFilterObject" }) Assert.DoesNotContain(hidden, shown);

                    app.Do("wait 2.8");
                    Assert.Null(App.Find("Warp"));
                    // Either width is accepted, so it does not matter which of the two frames is
                    // on screen.
                    Assert.Contains(App.Picture("MovieScreen").width, new[] { 32, 48 });

                    app.Do("wait 1");
                    shown = app.Show();
                    Assert.DoesNotContain("MovieScreen", shown);
                    // After the movie everything comes back except the lever, and a stop command
                    // has been sent once at speed 100.
                    foreach (string back in new[] { "DriverUI", "InfoUI", "CameraImage", "ParticleObject", "TimeFilterObject" }) Assert.Contains(back, shown);
                    Assert.DoesNotContain("Lever", shown);
                    Assert.Equal(1, app.Count(StopSent));
                    Assert.Equal(100f, Speed(), 0);

                    app.Do("wait 1");
                    // The stop command is sent again within the next second.
                    Assert.Equal(2, app.Count(StopSent));
                }
            }
            finally { File.Delete(wav); }
        }

        [Fact]
        public void RecordingKeepsTheDreamDoorShutAndStopsItselfAfterTenMinutes()
        {
            using (var app = Drive("\"DreamDoor\": 1, \"WifiConnect\": 1"))
            {
                Movie(app);
                app.Do("slide Lever 0", "tap MovieToggle", "wait 25");
                Assert.Null(App.Find("Warp"));

                // Ten minutes of recording, by the clock the recording reads.
                var model = App.Field<object>(App.Find("ControlModeController").GetComponent<ControlModeController>(), "controlModel");
                var record = App.Field<object>(model, "recordManager");
                // Moves the private start time ten minutes back so the recording counts as ten
                // minutes old without waiting. The field name must match.
                record.GetType().GetField("movieStartTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(record, DateTime.Now.AddMinutes(-10));
                app.Do("wait 0.1");
                Assert.DoesNotContain("RecTime", app.Show());
                Assert.False(App.Find("RecLamp").GetComponent<Animator>().GetBool("RecRampSwitch"));

                // 25 s of recording kept the door shut, yet it opens within 21 s once the
                // recording has stopped itself.
                app.Do("wait 21");
                Assert.NotNull(App.Find("Warp"));
            }
        }

        /// <summary>
        /// Option 4 gives a filter 0.15 high, option 5 gives 0.1, and option 0 gives no FilterTop
        /// at all.
        /// </summary>
        [Theory]
        [InlineData(4, 0.15f)]
        [InlineData(5, 0.1f)]
        [InlineData(0, 0f)]
        public void TheDrunkFilterFollowsItsOption(int option, float height)
        {
            using (var app = Drive("\"DrunkMeasures\": " + option))
            {
                GameObject filter = App.Find("FilterTop");
                Assert.Equal(height > 0, filter != null);
                if (filter != null) Assert.Equal(height, filter.transform.localScale.y);
            }
        }

        [Fact]
        public void WithTheDrivingSheetOffItsUIIsGoneFromBothCameras()
        {
            using (var app = Drive("\"DrivingSheet\": 0"))
            {
                app.Do("wait 0.5");
                string shown = app.Show();
                foreach (string hidden in new[] { "cockpitImage", "SpeedMeter" }) Assert.DoesNotContain(hidden, shown);
                // Turning the sheet off removes the cockpit image and speed meter but keeps the
                // horn. The window camera keeps WindowUI without its sheet, with the camera image
                // at y 0.
                Assert.Contains("HornButton", shown);
                app.Do("slide CameraButton 1");
                Assert.Contains("WindowUI", app.Show());
                Assert.DoesNotContain("WindowSheet", app.Show());
                Assert.Equal(0f, App.Find("CameraImage").transform.localPosition.y);
            }
        }
    }
}
