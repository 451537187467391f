/*
 * Runs Scenes.Opening against a phone folder on disk and, where needed, a local HttpDevice server,
 * with the network kind and server URLs passed as FENVILOR_* settings. A run counts as finished
 * once the indicator-dismiss line has been printed the expected number of times, which
 * WaitFinished counts. Phone and Served build the device and server folders, so one device path
 * can be reused by several App instances to test what persists between launches. The tests cover
 * voice then music, downloading only movies not yet recorded, keeping recorded movies that are
 * found when requests fail, the offline dialog, and restoring the record dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Devices;
using UnityEngine;
using Xunit;

namespace Fenvilor.Tests
{
    public class OpeningTests
    {
        /// <summary>
        /// Printed whenever the loading indicator closes. The tests use its count to tell that the
        /// opening flow, or a download, has ended.
        /// </summary>
        const string Dismissed = "android: indicator dismiss";

        [Fact]
        public void VoiceThenMusicAndTapsLeaveOnlyOnceTheFlowHasFinished()
        {
            // door01.mp4 is both recorded in prefs and present on disk, so no download is needed.
            string device = Phone(new[] { "door01.mp4" }, "door01.mp4");
            using (var app = new App(Scenes.Opening, device))
            {
                // Read before any wait: the voice is playing, the BGM has not started and the
                // indicator is still shown.
                string shown = app.Show();
                Assert.Contains("Voice [playing opening_voice]", shown);
                Assert.DoesNotContain("BGM [playing", shown);
                Assert.Contains("IndicatorBackground", shown);
                Assert.True(app.Printed("android: indicator show indicator (layout)"));

                // A tap during the voice keeps the scene on Opening, even though the indicator has
                // already closed and the movie list holds door01.
                app.Do("tap TouchPanel", "wait 0.1");
                Assert.Equal(Scenes.Opening, app.Scene);
                Assert.True(app.Printed(Dismissed));
                Assert.DoesNotContain("IndicatorBackground", app.Show());
                Assert.Equal(new[] { MoviePath("door01.mp4") }, MovieList.Instance.GetMovieList());

                // After 1.5 s the voice has given way to the BGM, and only now does a tap move on
                // to Menu.
                app.Do("wait 1.5");
                shown = app.Show();
                Assert.Contains("BGM [playing bgm]", shown);
                Assert.DoesNotContain("Voice [playing", shown);
                app.Do("tap TouchPanel", "wait 0.1");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void OnWifiTheTimeIsFetchedThenOnlyMoviesNotYetRecordedAreDownloaded()
        {
            // The two served files differ only in their last byte, so the byte comparison below
            // can tell them apart.
            string served = Served("door01.mp4", "door02.mp4");
            int port = FreePort();
            // A new device has nothing recorded, so both served movies should download on the
            // first run.
            string device = App.NewDevice();
            using (var server = new HttpDevice(port, served))
            {
                server.Start();
                using (var app = Run(device, "wifi", port))
                {
                    // On wifi the time fetch from the NICT URL runs first and prints the start of
                    // its JSON reply.
                    Assert.True(app.Printed("NICT html = {\"st\""));
                    Assert.Equal(2, app.Count("動画ダウンロード door0"));
                    Assert.Equal(File.ReadAllBytes(Path.Combine(served, "door02.mp4")), File.ReadAllBytes(MoviePath("door02.mp4")));
                    Assert.Equal(new[] { "door01.mp4", "door02.mp4" }, PlayerData.Instance.MovieNameList());
                    Assert.Equal(new[] { MoviePath("door01.mp4"), MoviePath("door02.mp4") }, MovieList.Instance.GetMovieList());
                }
                // The same device launched again finds both names recorded and prints no download
                // line.
                using (var again = Run(device, "wifi", port))
                {
                    Assert.False(again.Printed("動画ダウンロード"));
                    Assert.Equal(2, MovieList.Instance.GetMovieList().Count);
                }
                // A file added on the server between launches is the only one downloaded, and its
                // name is added after the existing records.
                File.WriteAllBytes(Path.Combine(served, "door03.mp4"), new byte[] { 3 });
                using (var third = Run(device, "wifi", port))
                {
                    Assert.Equal(1, third.Count("動画ダウンロード"));
                    Assert.True(third.Printed("動画ダウンロード door03.mp4"));
                    Assert.Equal(new[] { "door01.mp4", "door02.mp4", "door03.mp4" }, PlayerData.Instance.MovieNameList());
                }
            }
        }

        [Fact]
        public void WhenTheServersFailTheRecordedMoviesFoundOnThePhoneAreKept()
        {
            // door02.mp4 is recorded but its file is gone. On wifi the time fetch fails; on mobile
            // data there is no time fetch, and the movie list fails.
            string device = Phone(new[] { "door01.mp4", "door02.mp4" }, "door01.mp4");
            // FreePort is called with no server listening, so every request fails. Either way only
            // the file present on disk is listed, both recorded names stay, and no popup is shown.
            foreach (var network in new[] { "wifi", "mobile" })
            {
                using (var app = Run(device, network, FreePort()))
                {
                    Assert.Equal(network == "mobile", app.Printed("動画ダウンロード失敗"));
                    Assert.Equal(network == "wifi", app.Printed("errres.ResponseUri"));
                    Assert.Equal(new[] { MoviePath("door01.mp4") }, MovieList.Instance.GetMovieList());
                    Assert.Equal(2, PlayerData.Instance.MovieNameList().Count);
                    Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                }
            }
        }

        [Fact]
        public void WithNoMoviesOfflineTheDialogOpensSettingsAndChecksAgainOnReturn()
        {
            int port = FreePort();
            // The app starts on network "none" before the server is started, so the
            // download-confirm dialog appears instead of a download.
            using (var server = new HttpDevice(port, Served("door01.mp4")))
            using (var app = new App(Scenes.Opening, null, false, Network("none", port)))
            {
                server.Start();
                app.Do("wait 0.2");
                Assert.Contains("Title \"動画ダウンロード確認\"", app.Show());
                Assert.True(app.Printed(Dismissed));
                app.Do("tap YesButton", "wait 0.1");
                Assert.True(app.Printed("android: startActivity android.settings.SETTINGS"));
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());

                // The network setting is changed directly in this process, and pause then resume
                // makes the opening check again. The dismiss line then appears a second time once
                // the download ends.
                Environment.SetEnvironmentVariable("FENVILOR_NETWORK", "mobile");
                app.Do("pause", "resume");
                WaitFinished(app, 2);
                Assert.Equal(new[] { MoviePath("door01.mp4") }, MovieList.Instance.GetMovieList());
            }
            using (var app = new App(Scenes.Opening))
            {
                // A launch with no network arguments shows the dialog as well. No closes it with
                // no movie stored, and a tap then leaves for Menu.
                app.Do("wait 0.2", "tap NoButton", "wait 0.1");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                Assert.Equal(2, app.Count(Dismissed));
                Assert.False(MovieList.Instance.IsExistMovie());
                app.Do("tap TouchPanel", "wait 0.1");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void TheRecordDictionaryIsReadAfterARestartAndOtherStoredTypesAreRefused()
        {
            var records = new Dictionary<string, string> { { "20240105_101500", "/PRWCAM/20240105/101500.mp4" } };
            string device;
            // The first launch stores one string-to-string record and quits, so the next launch
            // with the same device folder must read it back from storage.
            using (var app = new App(Scenes.Opening))
            {
                device = app.Device;
                PlayerData.SaveDictionary(IOSRecordManager.RecordDictionaryKey, records);
                app.Do("quit");
            }
            using (var app = new App(Scenes.Opening, device))
            {
                Assert.Equal(records, IOSRecordManager.Instance.LoadDictionary());
                // Storing a dictionary of Version values makes the following launch print the
                // serialization error, and LoadDictionary throws SerializationException instead of
                // returning.
                var other = new Dictionary<string, Version> { { "20240105_101500", new Version(1, 0) } };
                PlayerData.SaveDictionary(IOSRecordManager.RecordDictionaryKey, other);
                app.Do("quit");
            }
            using (var app = new App(Scenes.Opening, device))
            {
                Assert.True(app.Printed("SerializationException: Type not allowed"));
                Assert.Throws<SerializationException>(() => IOSRecordManager.Instance.LoadDictionary());
            }
        }

        /// <summary>Starts the opening in real time and waits until its flow has finished.</summary>
        static App Run(string device, string network, int port)
        {
            // The device folder, network kind and port go to the App, and the run returns only
            // after one dismiss line.
            var app = new App(Scenes.Opening, device, false, Network(network, port));
            WaitFinished(app, 1);
            return app;
        }

        static void WaitFinished(App app, int times)
        {
            // At most 100 steps of 0.05 s, five seconds of game time, before the count is
            // asserted.
            for (int i = 0; i < 100 && app.Count(Dismissed) < times; i++) app.Do("wait 0.05");
            Assert.Equal(times, app.Count(Dismissed));
        }

        static string[] Network(string network, int port)
        {
            // Both URLs point at the loopback server on the given port, with the time fetch under
            // cgi-bin/json and movies under movie/.
            string server = "http://127.0.0.1:" + port + "/";
            return new[] { "FENVILOR_NETWORK=" + network, "FENVILOR_NICT_URL=" + server + "cgi-bin/json", "FENVILOR_MOVIE_URL=" + server + "movie/" };
        }

        internal static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped before returning
            // so that HttpDevice can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A movie server folder holding these files.</summary>
        static string Served(params string[] names)
        {
            string dir = App.NewDevice();
            // The last byte is the character before ".mp4". For "door01.mp4" (length 10) that is
            // index 5, '1', so the file holds 1, 2, 49.
            foreach (var n in names) File.WriteAllBytes(Path.Combine(dir, n), new byte[] { 1, 2, (byte)n[n.Length - 5] });
            return dir;
        }

        /// <summary>A phone with these movie names recorded and the given files beside the inner movies.</summary>
        static string Phone(string[] recorded, params string[] present)
        {
            string device = App.NewDevice();
            // The app folder mirrors Android/data/<identifier> inside the device folder, and
            // shared_prefs is created under it for the prefs file.
            string app = Path.Combine(device, "Android", "data", Application.identifier);
            Directory.CreateDirectory(Path.Combine(app, "shared_prefs"));
            var prefs = new List<string>();
            // Entries are keyed PlayerData.MovieNo plus position. Recorded {door01, door02} gives
            // keys ending 0 and 1 in one JSON object.
            for (int i = 0; i < recorded.Length; i++) prefs.Add("\"" + PlayerData.MovieNo + i + "\": \"" + recorded[i] + "\"");
            File.WriteAllText(Path.Combine(app, "shared_prefs", Application.identifier + ".playerprefs.json"), "{" + string.Join(",", prefs) + "}");
            // Files listed as present are written as one byte each, directly in the app folder.
            foreach (var n in present) File.WriteAllBytes(Path.Combine(app, n), new byte[] { 1 });
            return device;
        }

        /// <summary>
        /// Movies are expected in the parent folder of temporaryCachePath.
        /// </summary>
        static string MoviePath(string name) { return Application.temporaryCachePath + "/../" + name; }
    }
}
