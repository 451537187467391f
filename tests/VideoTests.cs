/*
 * Builds device folders that hold movies, then checks the video browser and the movie-save screen.
 * Movie writes PRWCAM/yyyyMMdd/name.mp4 as the train's two JPEGs back to back. The tests read the
 * browser's rows by their Text labels, tap rows by object name and check the device folder's files
 * after each step. The movie-save test records frames from a Train, then opens the browser to play
 * the saved file.
 */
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
    /// <summary>The video browser over the phone's PRWCAM folder, and the movie-save test screen with the train.</summary>
    public class VideoTests
    {
        static readonly string Frames = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "frames");

        /// <summary>A movie as the recorder writes it: the train's two JPEGs in turn, count frames.</summary>
        static void Movie(string device, string name, int count = 2)
        {
            // The day folder is the first eight characters of the name, so 20240105123456 goes
            // into PRWCAM/20240105.
            string path = Path.Combine(device, "PRWCAM", name.Substring(0, 8), name + ".mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[][] jpegs = { File.ReadAllBytes(Path.Combine(Frames, "frame1.jpg")), File.ReadAllBytes(Path.Combine(Frames, "frame2.jpg")) };
            // Frames alternate frame1 and frame2: a count of 3 writes frame1, frame2, frame1,
            // joined with no container around them.
            File.WriteAllBytes(path, Enumerable.Range(0, count).SelectMany(i => jpegs[i % 2]).ToArray());
        }

        static string Folder(string device, string name) { return Path.Combine(device, "PRWCAM", name); }

        /// <summary>The video browser on a phone holding the movies named yyyyMMddHHmmss.</summary>
        static App Browser(params string[] movies)
        {
            // Each browser gets a new device folder; the caller disposes the App it returns.
            string device = App.NewDevice();
            foreach (string name in movies) Movie(device, name);
            return new App(Scenes.Video, device);
        }

        /// <summary>
        /// Only active children of Content count as shown rows.
        /// </summary>
        static IEnumerable<Transform> Shown() { return App.Find("Content").transform.Cast<Transform>().Where(r => r.gameObject.activeSelf); }

        /// <summary>The labels of the rows shown, in order.</summary>
        static string[] Rows() { return Shown().Select(r => r.GetComponentInChildren<Text>().text).OrderBy(t => t).ToArray(); }

        /// <summary>The name of the row showing that label, for tap.</summary>
        static string Row(string label) { return Shown().Single(r => r.GetComponentInChildren<Text>().text == label).name; }

        static Button Delete() { return App.Find("DeleteButton").GetComponent<Button>(); }

        [Fact]
        public void DaysWithMoviesAreListedATapListsItsFilesAndBackGoesToTheDaysThenTheMenu()
        {
            string device = App.NewDevice();
            Movie(device, "20240105123456");
            Movie(device, "20240105130000");
            Movie(device, "20240110080910");
            // An empty day folder, which the browser must delete on start.
            Directory.CreateDirectory(Folder(device, "20240201"));
            Directory.CreateDirectory(Folder(device, "20240301"));
            // A day that holds only a non-mp4 file must stay on disk but not be listed.
            File.WriteAllText(Path.Combine(Folder(device, "20240301"), "20240301101010.avi"), "");
            // These folders hold a copied mp4 but are named like no valid day (not digits, month
            // 13, too short), so they must not be listed.
            foreach (string odd in new[] { "notadate", "20241301", "2024" })
            {
                Directory.CreateDirectory(Folder(device, odd));
                File.Copy(Path.Combine(Folder(device, "20240110"), "20240110080910.mp4"), Path.Combine(Folder(device, odd), "20240110080910.mp4"));
            }

            using (var app = new App(Scenes.Video, device))
            {
                Assert.Equal(new[] { "2024/01/05", "2024/01/10" }, Rows());
                Assert.False(Directory.Exists(Folder(device, "20240201")));
                Assert.True(Directory.Exists(Folder(device, "20240301")));
                Assert.Null(App.Find("DeleteButton"));
                // The day list has no delete button, and its rows have no toggles.
                Assert.Null(App.Find(Row("2024/01/05") + "/Toggle"));

                app.Do("tap " + Row("2024/01/05"));
                Assert.Equal(new[] { "2024/01/05 12:34:56", "2024/01/05 13:00:00" }, Rows());
                // Inside a day nothing is ticked yet, so delete starts disabled.
                Assert.False(Delete().enabled);
                Assert.Contains("Toggle [toggle off]", app.Show());

                app.Do("tap BackButton");
                Assert.Equal(new[] { "2024/01/05", "2024/01/10" }, Rows());
                Assert.Null(App.Find("DeleteButton"));
                Assert.Contains("VideoController [playing 31]", app.Show());

                // Back from the day list leaves the browser for the menu.
                app.Do("tap BackButton", "wait 0.1");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void ATapOnAFilePlaysItsFramesAndThePlayerClosesAtItsEnd()
        {
            string device = App.NewDevice();
            Movie(device, "20240105123456", 6);
            using (var app = new App(Scenes.Video, device))
            {
                // Taps row 0 twice: first the day, then its only file.
                app.Do("tap 0", "tap 0", "wait 0.1");
                var player = App.Find("VideoPlayView").GetComponent<MediaPlayerCtrl>();
                // Six frames at 15 per second: 6 * 1000 / 15 = 400 ms.
                Assert.Equal(400, player.GetDuration());
                var sizes = new HashSet<int>();
                // Three samples 0.1 s apart must catch both JPEG widths while the movie plays.
                for (int i = 0; i < 3; i++)
                {
                    sizes.Add(App.Picture("Screen").width);
                    app.Do("wait 0.1");
                }
                Assert.Equal(new HashSet<int> { 32, 48 }, sizes);
                Assert.NotNull(App.Find("VideoPlayView"));

                // By about 0.5 s, past the 400 ms length, the player view must be gone.
                app.Do("wait 0.2");
                Assert.Null(App.Find("VideoPlayView"));
                Assert.False(app.Printed("Exception"));
            }
        }

        [Fact]
        public void TickedFilesEnableDeleteWhichAsksNoKeepsThemYesDeletesThemAndRefreshes()
        {
            using (var app = Browser("20240105123456", "20240105130000", "20240105140000", "20240110080910"))
            {
                string device = app.Device;
                app.Do("tap " + Row("2024/01/05"));
                string first = Row("2024/01/05 12:34:56"), second = Row("2024/01/05 13:00:00");
                // Ticking any one file enables delete; delete turns off again only once no file is
                // ticked.
                app.Do("tap " + first + "/Toggle");
                Assert.True(Delete().enabled);
                app.Do("tap " + second + "/Toggle", "tap " + first + "/Toggle");
                Assert.True(Delete().enabled);
                app.Do("tap " + second + "/Toggle");
                Assert.False(Delete().enabled);

                app.Do("tap " + first + "/Toggle", "tap " + second + "/Toggle", "tap DeleteButton");
                Assert.Contains("選択した動画ファイルを削除しますか？", app.Show());
                // No closes the popup, keeps all three files and leaves the ticks in place, so
                // delete stays enabled.
                app.Do("tap NoButton", "wait 0.05");
                Assert.Null(App.Find("TemplatePopupCanvas(Clone)"));
                Assert.Equal(3, Directory.GetFiles(Folder(device, "20240105")).Length);
                Assert.True(Delete().enabled);

                app.Do("tap DeleteButton", "tap YesButton", "wait 0.05");
                // Yes deletes the two ticked files and leaves only the third; the list is then
                // read again with nothing ticked.
                Assert.Equal(new[] { "20240105140000.mp4" }, Directory.GetFiles(Folder(device, "20240105")).Select(Path.GetFileName));
                Assert.Equal(new[] { "2024/01/05 14:00:00" }, Rows());
                Assert.Contains("Toggle [toggle off]", app.Show());
                Assert.False(Delete().enabled);
                // After two files are deleted, two media-scan lines are expected.
                Assert.Equal(2, app.Count("android: media scan"));

                // The day's last file: back to the days, without that day.
                app.Do("tap 0/Toggle", "tap DeleteButton", "tap YesButton", "wait 0.05");
                Assert.Equal(new[] { "2024/01/10" }, Rows());
                Assert.False(Directory.Exists(Folder(device, "20240105")));
                Assert.Null(App.Find("DeleteButton"));
            }
        }

        [Fact]
        public void ResumeReadsTheDaysOrTheDayShownAgainAndAnEmptiedDayGoesBackToTheDays()
        {
            using (var app = Browser("20240105123456"))
            {
                // Written while the browser runs, so only the resume can bring this day into the
                // list.
                Movie(app.Device, "20240110080910");
                app.Do("pause", "resume");
                Assert.Equal(new[] { "2024/01/05", "2024/01/10" }, Rows());

                app.Do("tap " + Row("2024/01/05"));
                Movie(app.Device, "20240105130000");
                app.Do("pause", "resume");
                Assert.Equal(new[] { "2024/01/05 12:34:56", "2024/01/05 13:00:00" }, Rows());

                // Emptying the shown day's folder makes the resume fall back to the days list
                // without that day.
                foreach (string file in Directory.GetFiles(Folder(app.Device, "20240105"))) File.Delete(file);
                app.Do("pause", "resume");
                Assert.Equal(new[] { "2024/01/10" }, Rows());
            }
        }

        [Fact]
        public void MovieSaveTestRecordsEveryFrameWhileOnWritesTheMovieWhenOffAndTellsTheTrain()
        {
            using (var train = new Train())
            using (var app = new App("MovieSaveTest", null, false, "FENVILOR_TRAIN_HOST=127.0.0.2"))
            {
                var frames = new List<byte[]>();
                // Each frame is cloned so the list keeps its bytes as they were when the event
                // fired.
                UdpHelper.Instance.OnRecieved += f => frames.Add((byte[])f.Clone());
                app.Do("wait 0.5", "tap Record");
                // The frames counted from the first Record tap to the second are the ones the
                // movie must hold.
                int first = frames.Count;
                app.Do("wait 1");
                Assert.Equal(1, train.Count(UdpHelper.CmdRecordStart));
                app.Do("tap Record");
                int count = frames.Count - first;
                // A conversion panel appears once recording stops and must be gone within 0.8 s.
                Assert.Contains("ConvertPanel", app.Show());

                app.Do("wait 0.8");
                Assert.DoesNotContain("ConvertPanel", app.Show());
                Assert.Equal(1, train.Count(UdpHelper.CmdRecordStop));
                string mp4 = Directory.GetFiles(Path.Combine(app.Device, "PRWCAM"), "*", SearchOption.AllDirectories).Single();
                Assert.EndsWith(".mp4", mp4);
                Assert.True(count >= 3);
                // The mp4 must be exactly those frames' bytes back to back, the same layout Movie
                // writes.
                Assert.Equal(frames.Skip(first).Take(count).SelectMany(f => f).ToArray(), File.ReadAllBytes(mp4));

                // The browser plays it back: its frames at 15 a second.
                UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Video);
                app.Do("wait 0.1", "tap 0", "tap 0", "wait 0.1");
                // Playback length is the frame count at 15 per second with integer division; for
                // example, 10 frames give 666 ms.
                Assert.Equal(count * 1000 / 15, App.Find("VideoPlayView").GetComponent<MediaPlayerCtrl>().GetDuration());
            }
        }
    }
}
