// The two options screens: ControlModeOption (the driving options, the start with its WiFi check
// and the SSID popups) and AppOption (the app settings, links, the SSID and the movie download).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class OptionScenes : ILayout
    {
        /// <summary>
        /// Clip path given to Audio on both options canvases.
        /// </summary>
        const string Click = "Sound/31";

        public void Register()
        {
            Engine.RegisterScene(Scenes.ControlModeOption, ControlModeOption);
            Engine.RegisterScene(Scenes.AppOption, AppOption);
        }

        /// <summary>
        /// Builds the driving options: six option groups, the back and start buttons, then the four
        /// SSID popups and the indicator background.
        /// </summary>
        static void ControlModeOption()
        {
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            Audio(canvas, Click);
            var controller = canvas.AddComponent<ControlModeOptionController>();
            Label("Title", c, "うんてんオプション");
            Transform options = Node("Options", c).transform;
            // Each Options call returns the group's ToggleGroupObserver, and that observer becomes
            // the controller field named here.
            Set(controller, "useMasconOption", Options("MasconOption", options, "マスコン", "Mascon", "ON", "OFF"));
            Set(controller, "timeChangeOption", Options("TimeOption", options, "時間変化", "Time", "ON", "OFF"));
            Set(controller, "weatherChangeOption", Options("WeatherOption", options, "天気変化", "Weather", "ON", "OFF"));
            Set(controller, "dreamDoorOption", Options("DreamDoorOption", options, "夢の扉", "DreamDoor", "ON", "OFF"));
            // Three choices give the toggles PlayTime30, PlayTime10 and PlayTimeOFF, in that
            // order.
            Set(controller, "playTimeNotifyOption", Options("PlayTimeOption", options, "プレイ時間", "PlayTime", "30", "10", "OFF"));
            Set(controller, "drivingSheetOption", Options("DrivingSheetOption", options, "進行表示", "DrivingSheet", "ON", "OFF"));
            Button("BackButton", c, controller.OnClickBack, "もどる");
            Button("StartButton", c, controller.OnClickGameStart, "スタート");

            // ChangeSSID builds the same popup for both screens, and each screen gets its own
            // copy.
            Set(controller, "changeSSIDPopup", ChangeSSID(c));
            // Each popup's buttons are children of its panel and call the popup's own handlers.
            // The popup component reaches the controller through the field set on it.
            var recomend = Popup<RecomendSSIDChangePopup>("RecomendSSIDPopup", c, "SSIDの変更をおすすめします。変更しますか？");
            Button("RecomendCancelButton", recomend.transform, recomend.OnClickCancel, "×");
            Button("RecomendChangeButton", recomend.transform, recomend.OnClickChange, "変更する");
            Button("RecomendNoChangeButton", recomend.transform, recomend.OnClickNoChange, "変更しない");
            Set(controller, "recomendSSIDPopup", recomend);
            var before = Popup<CautionBeforeSSIDPopup>("CautionBeforeSSIDPopup", c, "SSIDを変更しないと、近くの車両とまちがえて接続することがあります。");
            Button("CautionBeforeCancelButton", before.transform, before.OnClickCancel, "×");
            Button("CautionBeforeNextButton", before.transform, before.OnClickGoNext, "すすむ");
            Set(controller, "cautionBeforePopup", before);
            var after = Popup<CautionAfterSSIDPopup>("CautionAfterSSIDPopup", c, "端末のWiFi設定から新しいSSIDに接続してください。");
            Button("CautionAfterCancelButton", after.transform, after.OnClickCancel, "×");
            Button("CautionAfterWifiButton", after.transform, after.OnClickOpenWifi, "設定を開く");
            Set(controller, "cautionAfterPopup", after);
            // The indicator background goes last, so it lies over the options and the popups.
            Set(controller, "indicatorBackground", Image("IndicatorBackground", c, false).gameObject);
        }

        /// <summary>
        /// Follows the ControlModeOption pattern, adding background music and a DownLoadManager.
        /// The music source is made before the canvas.
        /// </summary>
        static void AppOption()
        {
            AudioSource bgm = Bgm();
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            Audio(canvas, Click);
            var controller = canvas.AddComponent<AppOptionController>();
            Set(controller, "bgm", bgm);
            Set(controller, "dlmanager", Node("DownLoadManager").AddComponent<DownLoadManager>());
            Label("Title", c, "せってい");
            // Gives the toggles DrunkStrength, DrunkWeak and DrunkOFF.
            Set(controller, "drunkMeasuresOption", Options("DrunkMeasuresOption", c, "飲酒運転対策", "Drunk", "Strength", "Weak", "OFF"));
            // Starts empty; nothing in this builder fills the SSID text.
            Set(controller, "ssidText", Label("SSIDText", c, ""));
            Button("SSIDButton", c, controller.OnClickSSID, "SSID変更");
            Button("WiFiButton", c, controller.OnClickWiFi, "WiFi設定");
            Button("DreamDoorButton", c, controller.OnClickDreamDoor, "夢の扉ダウンロード");
            Button("InfoButton", c, controller.OnClickNewInfo, "最新情報");
            Button("AgreementButton", c, controller.OnClickAgreement, "利用規約");
            Button("PrivacyButton", c, controller.OnClickPrivasy, "プライバシーポリシー");
            Button("SupportToyButton", c, controller.OnClickSupportToy, "おもちゃサポート");
            Button("SupportAppButton", c, controller.OnClickSupportApp, "アプリサポート");
            Button("BackButton", c, controller.OnClickBack, "もどる");
            Set(controller, "changeSSIDPopup", ChangeSSID(c));
            Set(controller, "indicatorBackground", Image("IndicatorBackground", c, false).gameObject);
        }

        /// <summary>
        /// One option: its title and a toggle per choice (named prefix + choice), in one ToggleGroup;
        /// each toggle shows its off look and label colour through ToggleImage.
        /// </summary>
        static ToggleGroupObserver Options(string name, Transform parent, string title, string prefix, params string[] choices)
        {
            // One node carries the title, every toggle, the ToggleGroup and the observer, so the
            // group spans exactly this option's toggles.
            GameObject go = Node(name, parent);
            Label("Title", go.transform, title);
            var group = go.AddComponent<ToggleGroup>();
            var toggles = new List<Toggle>();
            foreach (string choice in choices)
            {
                // No handler is wired to the toggle itself; the observer is given the list
                // instead.
                Toggle toggle = Toggle(prefix + choice, go.transform, null, choice);
                // Sharing the group lets only one choice be on at a time.
                toggle.group = group;
                var look = toggle.gameObject.AddComponent<ToggleImage>();
                look.offGraphic = Image("Off", toggle.transform);
                // Expects the Toggle helper to have made a child named Label with a Text on it. If
                // there is none, Find gives null and GetComponent throws.
                Set(look, "labelText", toggle.transform.Find("Label").GetComponent<Text>());
                toggles.Add(toggle);
            }
            var observer = go.AddComponent<ToggleGroupObserver>();
            // The list keeps the order of the choices, so for PlayTime index 0 is "30" and index 2
            // is "OFF".
            Set(observer, "toggles", toggles);
            return observer;
        }

        static ChangeSSIDPopup ChangeSSID(Transform parent)
        {
            // The message is a Label on the popup panel; the input field and the two buttons below
            // are added beside it.
            var popup = Popup<ChangeSSIDPopup>("ChangeSSIDPopup", parent, "新しいSSIDを入力してください。");
            var input = Node("SSIDInputField", popup.transform).AddComponent<InputField>();
            // The field displays its text through a child Label that starts empty. Setting Ssid
            // later writes to the field, not to this label.
            input.textComponent = Label("Text", input.transform, "");
            // ChangeSSIDPopup reads its entry from this field in OnClickOk.
            Set(popup, "inputField", input);
            Button("SSIDChangeButton", popup.transform, popup.OnClickOk, "変更");
            Button("SSIDCancelButton", popup.transform, popup.OnClickCancel, "キャンセル");
            return popup;
        }

        /// <summary>A popup panel, hidden until the controller shows it.</summary>
        static T Popup<T>(string name, Transform parent, string message) where T : Component
        {
            // The component is added to the panel itself, so popup.transform, which callers use as
            // the parent for buttons, is the panel.
            GameObject go = Image(name, parent, false).gameObject;
            Label("Message", go.transform, message);
            return go.AddComponent<T>();
        }
    }
}
