/*
 * Drives the app's scenes through scripted commands and checks how the WiFi connection check
 * behaves with and without a Train answering on the configured host. Each test starts an App,
 * sends tap, type, wait, pause and resume commands through Do, and then reads the screen text, the
 * current scene, printed lines and the Train device's SSID. WiFiManager.Instance is read and
 * written directly, so a SavedSSID set before a tap decides whether the check passes straight
 * through or opens the rename popup. Waits are real seconds, timed against the check's time-out.
 */
using System.Linq;
using Fenvilor.WiFi;
using Xunit;

namespace Fenvilor.Tests
{
    /// <summary>The WiFi check against the train stand-in on 127.0.0.3, in real time (the time-out is 3 s).</summary>
    public class WiFiTests
    {
        const string Host = "127.0.0.3";
        const string Phone = "FENVILOR_WIFI_SSID=PHONE_NET";
        /// <summary>
        /// The exact message the screen shows when the check times out, quotes included; the
        /// embedded \n is part of the expected text.
        /// </summary>
        const string TimeOut = "Message \"車両本体から応答がありませんでした。\n車両本体の電源を入れなおして端末設定から接続を確認してください。\"";

        /// <summary>
        /// Appends the train host entry after the given env entries, so every app started here
        /// talks to the same host as the Train objects in these tests.
        /// </summary>
        static App Start(string scene, params string[] env)
        {
            return new App(scene, null, false, env.Concat(new[] { "FENVILOR_TRAIN_HOST=" + Host }).ToArray());
        }

        static void TypeName(App app, string name)
        {
            // Types the name and submits it with the change button; its effects show only after a
            // following wait.
            app.Do("type SSIDInputField " + name, "tap SSIDChangeButton");
        }

        [Fact]
        public void StartWithTheTrainOnTheSavedSSIDStopsTheMusicAndFadesToTheDriveOrTheMasconCaution()
        {
            using (var train = new Train(Host))
            {
                // Each mascon setting gets a fresh App, so the two outcomes share no scene state,
                // while one Train serves both.
                foreach (var mascon in new[] { "MasconOFF", "MasconON" })
                {
                    using (var app = Start(Scenes.ControlModeOption, Phone))
                    {
                        // A saved SSID that matches the device's lets the check succeed without
                        // opening the rename popup.
                        WiFiManager.Instance.SavedSSID = train.Device.Ssid;
                        app.Do("tap " + mascon, "tap StartButton");
                        // The indicator is up right after the tap. By 0.2 s the music has stopped
                        // and the indicator is gone, but the scene is unchanged. After another 0.5
                        // s the fade ends in MasconCaution for MasconON or in ControlMode for
                        // MasconOFF.
                        Assert.Contains("IndicatorBackground", app.Show());
                        app.Do("wait 0.2");
                        Assert.DoesNotContain("[playing bgm]", app.Show());
                        Assert.DoesNotContain("IndicatorBackground", app.Show());
                        Assert.Equal(Scenes.ControlModeOption, app.Scene);
                        app.Do("wait 0.5");
                        Assert.Equal(mascon == "MasconON" ? Scenes.MasconCaution : Scenes.ControlMode, app.Scene);
                    }
                }
            }
        }

        [Fact]
        public void AnotherSSIDOpensThePopupThatRefusesBadNamesAndRenamesTheTrain()
        {
            using (var train = new Train(Host))
            using (var app = Start(Scenes.ControlModeOption, Phone))
            {
                app.Do("tap StartButton", "wait 0.2");
                Assert.Contains("SSIDInputField [input \"FENVILOR_TRAIN\"]", app.Show());

                // Each bad name is paired by index with the error code it must raise: an empty
                // name, 32 characters whose last one is not ASCII, a name with '!', and the
                // train's current name. After each one the popup stays open and the device keeps
                // its name.
                string[] names = { "", new string('A', 31) + "é", "MY!TRAIN", "FENVILOR_TRAIN" };
                var codes = new[] { WiFiManager.ErrorCode.SSIDEmpty, WiFiManager.ErrorCode.SSIDLengthOver,
                    WiFiManager.ErrorCode.SSIDNotUsageCharacter, WiFiManager.ErrorCode.SSIDNotChanged };
                for (int i = 0; i < names.Length; i++)
                {
                    TypeName(app, names[i]);
                    string shown = app.Show();
                    Assert.Contains("Message \"" + WiFiManager.Instance.GetErrorMessage(codes[i]) + "\"", shown);
                    Assert.Contains("ChangeSSIDPopup", shown);
                    app.Do("tap YesButton", "wait 0.1");
                }
                Assert.Equal("FENVILOR_TRAIN", train.Device.Ssid);

                // A valid name renames both the device and the saved SSID, closes the popup and
                // shows the Android popup. Tapping OK then prints the settings and moves to
                // ControlMode.
                TypeName(app, "My-Train_32");
                app.Do("wait 0.2");
                Assert.Equal("My-Train_32", train.Device.Ssid);
                Assert.Equal("My-Train_32", WiFiManager.Instance.SavedSSID);
                string done = app.Show();
                Assert.Contains("SSID_AndroidPopupCanvas", done);
                Assert.DoesNotContain("ChangeSSIDPopup", done);
                app.Do("tap OkButton", "wait 0.1");
                Assert.True(app.Printed(OptionTests.Settings));
                app.Do("wait 0.6");
                Assert.Equal(Scenes.ControlMode, app.Scene);
            }
        }

        [Fact]
        public void WithNoAnswerTheNotConnectedDialogAndWithTheTrainGoneTheTimeOutDialog()
        {
            using (var app = Start(Scenes.ControlModeOption, Phone))
            {
                // With no train, the not-connected dialog is still absent at 2.8 s but present by
                // 3.2 s, which brackets the 3 s time-out.
                app.Do("tap StartButton", "wait 2.8");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                app.Do("wait 0.4");
                Assert.Contains(OptionTests.NotConnected, app.Show());
                app.Do("tap YesButton");

                // The Train is disposed right after the popup opens, so the following rename gets
                // no answer and ends in the time-out message.
                using (var train = new Train(Host))
                {
                    app.Do("tap StartButton", "wait 0.2");
                    Assert.Contains("ChangeSSIDPopup", app.Show());
                }
                TypeName(app, "NEWTRAIN");
                app.Do("wait 3.2");
                Assert.Contains(TimeOut, app.Show());
                app.Do("tap YesButton", "wait 0.7");
                // The settings line is printed twice in this test, and the time-out leaves
                // SavedSSID empty.
                Assert.Equal(2, app.Count(OptionTests.Settings));
                Assert.Equal(Scenes.ControlMode, app.Scene);
                Assert.Equal("", WiFiManager.Instance.SavedSSID);
            }
        }

        [Fact]
        public void ACheckCutShortByAnotherOrByThePauseEndsAsAnInterruption()
        {
            using (var app = Start(Scenes.ControlModeOption, Phone))
            {
                // A second tap while a check is running ends the first check as an interruption.
                // Pausing then ends the second check the same way, and neither leaves the
                // indicator or a popup on screen.
                app.Do("tap StartButton", "wait 0.1", "tap StartButton", "wait 0.1");
                Assert.Equal(1, app.Count("ステータス---------:ConnectInterruption"));
                app.Do("pause", "resume", "wait 0.1");
                Assert.Equal(2, app.Count("ステータス---------:ConnectInterruption"));
                string shown = app.Show();
                Assert.DoesNotContain("IndicatorBackground", shown);
                Assert.DoesNotContain("TemplatePopupCanvas", shown);
            }
        }

        [Fact]
        public void AppOptionTakesTheTrainsNameAndItsSSIDButtonRenamesTheTrain()
        {
            // One device is shared by the three apps, so the SSID saved in the first carries into
            // the other two.
            string device = App.NewDevice();
            using (var app = new App(Scenes.AppOption, device))
            {
                WiFiManager.Instance.SavedSSID = "OLD_NAME";
                app.Do("tap SSIDButton");
                Assert.Contains(OptionTests.NotConnected, app.Show());
            }
            // With no Train, the scene still shows the saved name and keeps the indicator up.
            using (var app = new App(Scenes.AppOption, device, false, Phone, "FENVILOR_TRAIN_HOST=" + Host))
            {
                app.Do("wait 0.2");
                string shown = app.Show();
                Assert.Contains("SSIDText \"<b>OLD_NAME</b>\"", shown);
                Assert.Contains("IndicatorBackground", shown);
            }
            // With the Train answering, the scene takes the train's name and stores it as the
            // saved SSID. The SSID button then renames the train while the app stays on AppOption.
            using (var train = new Train(Host))
            using (var app = new App(Scenes.AppOption, device, false, Phone, "FENVILOR_TRAIN_HOST=" + Host))
            {
                app.Do("wait 0.2");
                string shown = app.Show();
                Assert.Contains("SSIDText \"<b>FENVILOR_TRAIN</b>\"", shown);
                Assert.DoesNotContain("IndicatorBackground", shown);
                Assert.Equal("FENVILOR_TRAIN", WiFiManager.Instance.SavedSSID);

                app.Do("tap SSIDButton", "wait 0.2");
                Assert.Contains("SSIDInputField [input \"FENVILOR_TRAIN\"]", app.Show());
                TypeName(app, "NEWTRAIN");
                app.Do("wait 0.2");
                Assert.Equal("NEWTRAIN", train.Device.Ssid);
                Assert.Equal("NEWTRAIN", WiFiManager.Instance.SavedSSID);
                shown = app.Show();
                Assert.Contains("SSIDText \"<b>NEWTRAIN</b>\"", shown);
                Assert.Contains("SSID_AndroidPopupCanvas", shown);
                app.Do("tap OkButton", "wait 0.1");
                Assert.True(app.Printed(OptionTests.Settings));
                Assert.Equal(Scenes.AppOption, app.Scene);
            }
        }
    }
}
