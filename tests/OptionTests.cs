/*
 * Checks the ControlModeOption and AppOption scenes: toggles that show stored values, when those
 * values are saved, the Dream Door and not-connected dialogs, the link buttons and their delays,
 * and the Dream Door download. Several tests reuse one device folder across App instances, so a
 * fresh launch shows what the previous one saved. Scene state is read from the text of app.Show(),
 * where toggles appear as "[toggle on]" or "[toggle off]" and audio sources as "[playing clip]".
 * NotConnected and Settings are internal so that other test classes can use them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devices;
using UnityEngine;
using Xunit;

namespace Fenvilor.Tests
{
    public class OptionTests
    {
        /// <summary>
        /// The closing part of the not-connected prompt, including the closing quote, so it matches
        /// however the prompt begins.
        /// </summary>
        internal const string NotConnected = "に接続されていません。端末設定を開きますか？\"";
        internal const string Settings = "android: startActivity android.settings.SETTINGS";
        const string Dismissed = "android: indicator dismiss";
        static readonly string[] Defaults = { "MasconOFF", "TimeON", "WeatherON", "DreamDoorOFF", "PlayTimeOFF", "DrivingSheetON" };
        /// <summary>
        /// Changed leaves out the Dream Door toggle, so the reload check adds DreamDoorOFF to it.
        /// </summary>
        static readonly string[] Changed = { "MasconON", "TimeOFF", "WeatherOFF", "PlayTime10", "DrivingSheetOFF" };

        static void AssertOn(App app, IEnumerable<string> toggles)
        {
            string shown = app.Show();
            // Every named toggle must show as on. Toggles not named are not checked.
            foreach (var t in toggles) Assert.Contains(t + " [toggle on]", shown);
        }

        static string[] Taps(IEnumerable<string> names) { return names.Select(n => "tap " + n).ToArray(); }

        [Fact]
        public void ControlModeOptionShowsTheStoredValuesAndSavesChangesOnlyOnBackOrStart()
        {
            string device = App.NewDevice();
            // The first launch only taps. Each tap plays clip 31 on the Canvas, but nothing is
            // saved, so the second launch still shows the defaults.
            using (var app = new App(Scenes.ControlModeOption, device))
            {
                AssertOn(app, Defaults);
                Assert.DoesNotContain("[playing 31]", app.Show());
                app.Do(Taps(Changed));
                Assert.Contains("Canvas [playing 31]", app.Show());
                Assert.Contains("MasconOFF [toggle off]", app.Show());
            }
            using (var app = new App(Scenes.ControlModeOption, device))
            {
                AssertOn(app, Defaults);
                // Back saves the changed toggles and returns to Menu, and the third launch shows
                // them.
                app.Do(Taps(Changed)).Do("tap BackButton", "wait 0.1");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
            using (var app = new App(Scenes.ControlModeOption, device))
            {
                AssertOn(app, Changed.Concat(new[] { "DreamDoorOFF" }));
                // Start saves the new values even though it stops at the not-connected prompt, as
                // the fourth launch shows.
                app.Do("tap MasconOFF", "tap PlayTime30", "tap StartButton");
                Assert.Contains(NotConnected, app.Show());
            }
            using (var app = new App(Scenes.ControlModeOption, device))
            {
                AssertOn(app, new[] { "MasconOFF", "PlayTime30", "TimeOFF" });
            }
        }

        [Fact]
        public void DreamDoorOnWithoutMoviesOffersAppOptionOrTurnsBackOff()
        {
            using (var app = new App(Scenes.ControlModeOption))
            {
                // With no movies, turning Dream Door on opens its dialog. No closes it and sets
                // the toggle back to off.
                app.Do("tap DreamDoorON");
                Assert.Contains("Title \"夢の扉\"", app.Show());
                app.Do("tap NoButton", "wait 0.1");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                AssertOn(app, new[] { "DreamDoorOFF" });

                // Yes moves to AppOption, and the stored Dream Door value stays off.
                app.Do("tap DreamDoorON", "tap YesButton", "wait 0.1");
                Assert.Equal(Scenes.AppOption, app.Scene);
                Assert.Equal(PlayerData.SwitchSelect.OFF, PlayerData.Instance.GetDreamDoor());
            }
            using (var app = new App(Scenes.ControlModeOption))
            {
                // Once the movie list is not empty, the toggle turns on with no dialog, and Back
                // stores ON.
                MovieList.Instance.SetMovieList(new List<string> { "door01.mp4" });
                app.Do("tap DreamDoorON");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                app.Do("tap BackButton");
                Assert.Equal(PlayerData.SwitchSelect.ON, PlayerData.Instance.GetDreamDoor());
            }
        }

        [Fact]
        public void StartWithoutWiFiOffersTheSettingsOrGoesOnWithoutTheTrain()
        {
            using (var app = new App(Scenes.ControlModeOption))
            {
                // Start without Wi-Fi shows the prompt and sets the stored Wi-Fi connect value to
                // 1.
                app.Do("tap StartButton");
                Assert.Contains(NotConnected, app.Show());
                Assert.Equal(1, PlayerData.Instance.GetWifiConnect());
                // Yes opens the settings activity, closes the popup and keeps the BGM playing.
                app.Do("tap YesButton", "wait 0.1");
                Assert.True(app.Printed(Settings));
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                Assert.Contains("BGM [playing bgm]", app.Show());

                // No sets the value to 0 and stops the BGM. The scene changes to ControlMode only
                // after a further 0.6 s.
                app.Do("tap StartButton", "tap NoButton", "wait 0.1");
                Assert.Equal(0, PlayerData.Instance.GetWifiConnect());
                Assert.DoesNotContain("[playing bgm]", app.Show());
                Assert.Equal(Scenes.ControlModeOption, app.Scene);
                app.Do("wait 0.6");
                Assert.Equal(Scenes.ControlMode, app.Scene);
            }
        }

        [Fact]
        public void DrunkMeasuresShowTheStoredChoiceAndSaveEachChangeAtOnce()
        {
            string device = App.NewDevice();
            using (var app = new App(Scenes.AppOption, device))
            {
                AssertOn(app, new[] { "DrunkOFF" });
                app.Do("tap DrunkStrength");
                Assert.Contains("Canvas [playing 31]", app.Show());
            }
            using (var app = new App(Scenes.AppOption, device))
            {
                AssertOn(app, new[] { "DrunkStrength" });
                app.Do("tap DrunkWeak");
            }
            using (var app = new App(Scenes.AppOption, device))
            {
                AssertOn(app, new[] { "DrunkWeak" });
            }
        }

        [Fact]
        public void TheLinkButtonsOpenTheirPagesAndTheDelayedOnesHoldTheOthersBack()
        {
            using (var app = new App(Scenes.AppOption))
            {
                // The four link buttons open their pages at once. The app-support page gets query
                // fields for the app version, a user-id placeholder, the device and the OS.
                app.Do("tap AgreementButton", "tap PrivacyButton", "tap SupportToyButton", "tap SupportAppButton");
                Assert.True(app.Printed("URL opened: " + URLViewHelper.TermsUrl));
                Assert.True(app.Printed("URL opened: " + URLViewHelper.PolicyUrl));
                Assert.True(app.Printed("URL opened: " + URLViewHelper.supportToyUrl));
                Assert.True(app.Printed("URL opened: https://support.toyvendor.example/app/form.cgi?form_title=5&form_app_version=1.0.0"
                    + "&form_userid=YOUR_USER_ID&form_device=Generic+Android-Phone"
                    + "&form_os_version=Android+OS+8.1.0+%2F+API-27+%28OPM1.171019.011%2F4448085%29"));

                // Info opens its page between 0.4 and 0.6 s after the tap, and the Agreement tap
                // during that delay is dropped, so Terms stays at one.
                app.Do("tap InfoButton", "tap AgreementButton", "wait 0.4");
                Assert.False(app.Printed("URL opened: " + URLViewHelper.InfoUrl));
                // WiFi opens settings between 0.4 and 0.6 s after its tap, the same delay as Info.
                app.Do("wait 0.2", "tap WiFiButton", "wait 0.4");
                Assert.True(app.Printed("URL opened: " + URLViewHelper.InfoUrl));
                Assert.Equal(1, app.Count("URL opened: " + URLViewHelper.TermsUrl));
                Assert.False(app.Printed(Settings));
                app.Do("wait 0.2");
                Assert.True(app.Printed(Settings));
            }
        }

        [Fact]
        public void TheDreamDoorButtonDownloadsUnderTheIndicatorOrAsksToConnect()
        {
            string served = App.NewDevice();
            File.WriteAllBytes(Path.Combine(served, "door01.mp4"), new byte[] { 1 });
            int port = OpeningTests.FreePort();
            using (var server = new HttpDevice(port, served))
            using (var app = new App(Scenes.AppOption, null, false, "FENVILOR_NETWORK=mobile", "FENVILOR_MOVIE_URL=http://127.0.0.1:" + port + "/movie/"))
            {
                server.Start();
                // The scene already prints one dismiss line on opening, so the download is
                // finished when the count reaches two.
                Assert.Equal(1, app.Count(Dismissed));
                app.Do("tap DreamDoorButton", "wait 0.05");
                Assert.Contains("IndicatorBackground", app.Show());
                // At most 40 steps of 0.05 s, two seconds, for the download under the indicator to
                // end.
                for (int i = 0; i < 40 && app.Count(Dismissed) < 2; i++) app.Do("wait 0.05");
                Assert.DoesNotContain("IndicatorBackground", app.Show());
                Assert.Equal(new[] { Application.temporaryCachePath + "/../door01.mp4" }, MovieList.Instance.GetMovieList());
            }
            using (var app = new App(Scenes.AppOption, null, true, "FENVILOR_NETWORK=none"))
            {
                app.Do("tap DreamDoorButton", "wait 0.1");
                string shown = app.Show();
                Assert.Contains("Title \"動画ダウンロード確認\"", shown);
                Assert.DoesNotContain("IndicatorBackground", shown);
                Assert.Equal(2, app.Count(Dismissed));
                app.Do("tap NoButton", "wait 0.1");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
            }
        }
    }
}
