using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Fenvilor.Tests
{
    public class MenuScenesTests
    {
        const string MicDialog = "玩具のマスコンを使用する場合マイクを使用する必要があります。";

        /// <summary>
        /// Counting every source playing "bgm" catches a second music source left behind by a scene
        /// reload.
        /// </summary>
        static int BgmSources()
        {
            return Object.FindObjectsOfType<AudioSource>().Count(a => a.clip != null && a.clip.name == "bgm");
        }

        [Fact]
        public void MenuKeepsTheMusicPlayingRestartsItOrStartsItsOwn()
        {
            using (var app = new App(Scenes.Menu))
            {
                AudioSource music = App.Field<AudioSource>(BgmManager.Instance, "source");
                Assert.True(music.isPlaying);
                Assert.Equal(1, BgmSources());

                // Music stopped from outside is restarted on the same source when Menu reloads.
                music.Stop();
                SceneManager.LoadScene(Scenes.Menu);
                app.Do("wait 0.1");
                Assert.True(music.isPlaying);

                // After the manager stops, Menu starts a new source, and that source keeps playing
                // into Howto.
                BgmManager.Instance.Stop();
                SceneManager.LoadScene(Scenes.Menu);
                app.Do("wait 0.1");
                AudioSource own = App.Field<AudioSource>(BgmManager.Instance, "source");
                Assert.True(own.isPlaying);
                app.Do("tap HowtoButton", "wait 0.2");
                Assert.Equal(Scenes.Howto, app.Scene);
                Assert.True(own.isPlaying);
            }
        }

        [Theory]
        [InlineData("DriveButton", Scenes.ControlModeOption)]
        [InlineData("HowtoButton", Scenes.Howto)]
        [InlineData("OptionButton", Scenes.AppOption)]
        [InlineData("VideoButton", Scenes.Video)]
        [InlineData("MortormanButton", Scenes.MortormanModeCaution)]
        public void EachMenuButtonLeadsToItsSceneAfterTheClickAndLocksTheOthers(string button, string scene)
        {
            using (var app = new App(Scenes.Menu))
            {
                // Only the first tap counts and the other buttons are locked. The scene changes
                // only after the click sound, a little over 0.1 s later.
                app.Do("tap " + button, "tap DriveButton", "tap HowtoButton", "tap OptionButton", "tap VideoButton",
                    "tap MortormanButton", "wait 0.1");
                Assert.Contains("MenuController [playing 31]", app.Show());
                Assert.Equal(Scenes.Menu, app.Scene);
                app.Do("wait 0.1");
                Assert.Equal(scene, app.Scene);
                // Two loads mean Menu plus the target, with no extra load from the ignored taps.
                Assert.Equal(2, app.Count("scene loaded: "));
                // Only the Mortorman caution scene drops the music source. Without the environment
                // variable no permission is asked.
                Assert.Equal(scene != Scenes.MortormanModeCaution, BgmManager.Instance.HaveAudioSource());
                Assert.False(app.Printed("android: permission"));
            }
        }

        [Theory]
        [InlineData("ask-grant")]
        [InlineData("ask-deny")]
        public void DriveButtonAsksForTheMicrophoneAndGoesOnEitherWay(string answer)
        {
            using (var app = new App(Scenes.Menu, null, true, "FENVILOR_MIC_PERMISSION=" + answer))
            {
                app.Do("tap DriveButton", "tap HowtoButton", "wait 0.05");
                // A denied request shows the mic dialog and stays in Menu until Yes, while a
                // granted one goes straight on.
                if (answer == "ask-deny")
                {
                    Assert.True(app.Printed("android: permission android.permission.RECORD_AUDIO denied"));
                    Assert.Contains(MicDialog, app.Show());
                    Assert.Equal(Scenes.Menu, app.Scene);
                    app.Do("tap YesButton", "wait 0.05");
                }
                else
                {
                    Assert.True(app.Printed("android: permission android.permission.RECORD_AUDIO granted"));
                }
                Assert.Equal(Scenes.ControlModeOption, app.Scene);
            }
        }

        [Fact]
        public void BlockedMicrophoneShowsTheDialogAndIsNotAskedAgain()
        {
            string device;
            using (var app = new App(Scenes.Menu, null, true, "FENVILOR_MIC_PERMISSION=blocked"))
            {
                device = app.Device;
                app.Do("tap DriveButton", "wait 0.05", "tap YesButton", "wait 0.05");
                Assert.True(app.Printed("android: permission android.permission.RECORD_AUDIO denied"));
                Assert.Equal(Scenes.ControlModeOption, app.Scene);
            }
            // The second run reuses the same device folder, so the blocked state persists: the
            // dialog shows without asking again.
            using (var again = new App(Scenes.Menu, device, true, "FENVILOR_MIC_PERMISSION=blocked"))
            {
                again.Do("tap DriveButton", "tap HowtoButton", "wait 0.3");
                Assert.Contains(MicDialog, again.Show());
                Assert.False(again.Printed("android: permission"));
                again.Do("tap YesButton", "wait 0.05");
                Assert.Equal(Scenes.ControlModeOption, again.Scene);
            }
        }

        [Fact]
        public void MenuButtonNeedsDownAndUpWithoutADrag()
        {
            using (var app = new App(Scenes.Menu))
            {
                app.Do("down HowtoButton");
                // A pointer-up while dragging cancels the press, and a later plain up without a
                // new down does not click.
                ExecuteEvents.Execute(App.Find("HowtoButton"), new PointerEventData(null) { dragging = true }, ExecuteEvents.pointerUpHandler);
                app.Do("up HowtoButton", "wait 0.3");
                Assert.Equal(Scenes.Menu, app.Scene);
                app.Do("down HowtoButton", "up HowtoButton", "wait 0.3");
                Assert.Equal(Scenes.Howto, app.Scene);
            }
        }

        [Fact]
        public void HowtoWalksItsPagesOpensTheMasconPageAndGoesBack()
        {
            using (var app = new App(Scenes.Howto))
            {
                string shown = app.Show();
                Assert.Contains("Page1", shown);
                // Page1 has no Prev button and Page3 has no Next button.
                Assert.DoesNotContain("PrevButton", shown);
                app.Do("tap NextButton");
                shown = app.Show();
                Assert.Contains("Page2", shown);
                Assert.DoesNotContain("Page1", shown);
                Assert.Contains("PrevButton", shown);
                app.Do("tap NextButton");
                shown = app.Show();
                Assert.Contains("Page3", shown);
                Assert.DoesNotContain("NextButton", shown);
                app.Do("tap PrevButton", "tap PrevButton");
                shown = app.Show();
                Assert.Contains("Page1", shown);
                Assert.Contains("NextButton", shown);
                Assert.DoesNotContain("PrevButton", shown);

                // Back leaves for Menu only after more than 0.1 s.
                app.Do("tap MasconButton", "tap BackButton", "wait 0.1");
                Assert.True(app.Printed("URL opened: http://www.toyvendor.example/products/controller/index.htm"));
                Assert.Equal(Scenes.Howto, app.Scene);
                app.Do("wait 0.1");
                Assert.Equal(Scenes.Menu, app.Scene);
            }
        }

        [Fact]
        public void MasconCautionIgnoresTapsWhileFadingInThenOpensTheInfoPageAndFadesOutToControlMode()
        {
            using (var app = new App(Scenes.MasconCaution))
            {
                Assert.True(goFadeManager.Instance.IsFading());
                // During the 1.6 s fade-in neither button reacts.
                app.Do("tap NextButton", "tap WebButton", "wait 0.4", "tap WebButton", "wait 1.2");
                Assert.False(app.Printed("URL opened"));
                Assert.Equal(Scenes.MasconCaution, app.Scene);

                app.Do("tap WebButton", "wait 0.6", "tap NextButton", "wait 0.7");
                Assert.True(app.Printed("URL opened: http://www.toyvendor.example/products/set/index.htm"));
                // 0.7 s after Next the fade-out is partway through, and the scene changes by 1.1
                // s.
                Assert.Contains("FadeImage [image alpha 0.", app.Show());
                Assert.Equal(Scenes.MasconCaution, app.Scene);
                app.Do("wait 0.4");
                Assert.Equal(Scenes.ControlMode, app.Scene);
            }
        }

        [Fact]
        public void MortormanModeCautionFadesInThenNextFadesOutToMortormanMode()
        {
            using (var app = new App(Scenes.MortormanModeCaution))
            {
                // Next tapped during the fade-in is ignored, so a second tap is needed.
                app.Do("tap NextButton", "wait 1.3");
                Assert.Equal(Scenes.MortormanModeCaution, app.Scene);
                app.Do("tap NextButton", "wait 0.7");
                Assert.Contains("FadeImage [image alpha 0.", app.Show());
                app.Do("wait 0.4");
                Assert.Equal(Scenes.MortormanMode, app.Scene);
            }
        }
    }
}
