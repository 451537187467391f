/*
 * Drives the terms and caution start scenes with scripted taps and waits. It checks what each
 * scene shows, which scene is current, what was printed and what was saved. The terms test runs
 * two Apps on one device folder, so the consent saved by the first run is read by the second. Each
 * scene change is pinned between two waits.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Fenvilor.Tests
{
    public class StartScenesTests
    {
        [Fact]
        public void TermsAsksForBothBoxesThenSavesConsentAndMovesOn()
        {
            // Declared outside the first using block so the second App can start on the same
            // device folder and read the saved consent.
            string device;
            using (var app = new App(Scenes.Terms))
            {
                device = app.Device;
                // Only the first box is ticked here, so consent must be refused with a popup and
                // the scene must stay on terms.
                app.Do("tap AgreementToggle", "tap ConsentButton", "wait 0.5");
                string shown = app.Show();
                Assert.Contains("Title \"利用規約\"", shown);
                Assert.Contains("チェックを入れてから同意するボタンを押してください", shown);
                Assert.Equal(Scenes.Terms, app.Scene);

                app.Do("tap YesButton", "wait 0.1", "tap AgreementButton", "tap PrivacyButton");
                Assert.DoesNotContain("TemplatePopupCanvas", app.Show());
                Assert.True(app.Printed("URL opened: http://www.toyvendor.example/products/set/terms.htm"));
                Assert.True(app.Printed("URL opened: http://www.toyvendor.example/privacypolicy/index.html"));

                app.Do("tap PrivacyToggle", "tap ConsentButton");
                Assert.Contains("Logo", app.Show());
                Assert.Contains("\"TermsShow\": 1", File.ReadAllText(Directory.GetFiles(device, "*.playerprefs.json", SearchOption.AllDirectories).Single()));
                // After consent the move to caution must come between 0.9 and 1.1 seconds.
                app.Do("wait 0.9");
                Assert.Equal(Scenes.Terms, app.Scene);
                app.Do("wait 0.2");
                Assert.Equal(Scenes.Caution, app.Scene);
            }
            using (var again = new App(Scenes.Terms, device))
            {
                // With consent already saved, the terms scene moves to caution on its own within
                // 1.1 seconds, with no taps.
                again.Do("wait 1.1");
                Assert.Equal(Scenes.Caution, again.Scene);
            }
        }

        [Fact]
        public void CautionShowsBothWarningsByTimeOrTapThenOpening()
        {
            using (var app = new App(Scenes.Caution))
            {
                // Warning1 must last about five seconds: it is still shown at 4.9 s and gone by
                // 5.1 s, when Warning2 takes its place.
                Assert.Contains("Warning1", app.Show());
                app.Do("wait 4.9");
                Assert.Contains("Warning1", app.Show());
                app.Do("wait 0.2");
                Assert.DoesNotContain("Warning1", app.Show());
                Assert.Contains("Warning2", app.Show());
                app.Do("tap TouchPanel", "wait 0.1");
                Assert.Equal(Scenes.Opening, app.Scene);
            }
            using (var app = new App(Scenes.Caution))
            {
                // A tap during Warning1 skips to Warning2, and Warning2 then leaves for opening
                // after about five seconds without a tap.
                app.Do("tap TouchPanel");
                Assert.Contains("Warning2", app.Show());
                app.Do("wait 5.1");
                Assert.Equal(Scenes.Opening, app.Scene);
            }
        }
    }
}
