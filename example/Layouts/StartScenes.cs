// The first-launch scenes: Terms (with goCreateInstance, the app's first scene) and Caution.
using UnityEngine;
using UnityEngine.EventSystems;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class StartScenes : ILayout
    {
        public void Register()
        {
            Engine.RegisterScene(Scenes.Terms, Terms);
            Engine.RegisterScene(Scenes.Caution, Caution);
        }

        /// <summary>
        /// Builds Terms: a goCreateInstance node outside the canvas, then the two document buttons,
        /// their confirmation toggles and the consent button.
        /// </summary>
        static void Terms()
        {
            Node("goCreateInstance").AddComponent<goCreateInstance>();
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            var controller = canvas.AddComponent<TermsSceneController>();
            Label("Title", c, "利用規約とプライバシーポリシー");
            Button("AgreementButton", c, controller.OnClickAgreement, "利用規約");
            // The toggles are wired straight to the controller, and consent is handled by
            // OnClickConsent.
            Toggle("AgreementToggle", c, controller.OnValueChangedAgreement, "利用規約を確認しました");
            Button("PrivacyButton", c, controller.OnClickPrivasyPolicy, "プライバシーポリシー");
            Toggle("PrivacyToggle", c, controller.OnValueChangedPrivasy, "プライバシーポリシーを確認しました");
            Button("ConsentButton", c, controller.OnClickConsent, "同意する");
            // The logo is handed over as a GameObject, not as its Image.
            Set(controller, "logo", Image("Logo", c).gameObject);
        }

        static void Caution()
        {
            GameObject canvas = Canvas("Canvas");
            var controller = canvas.AddComponent<WarningController>();
            // warnings keeps the two panels in creation order, so index 0 is Warning1.
            var warnings = new System.Collections.Generic.List<GameObject>();
            warnings.Add(Image("Warning1", canvas.transform).gameObject);
            // Each label is a child of its warning panel, so it shows and hides with that panel.
            Label("Text", warnings[0].transform, "走行中の車両には触れないでください。");
            warnings.Add(Image("Warning2", canvas.transform).gameObject);
            Label("Text", warnings[1].transform, "周りに気をつけてあそんでください。");
            Set(controller, "warnings", warnings);
            // The touch panel is made after both warnings, so as the last sibling it covers them
            // and takes the press. It fires on pointer down.
            Trigger(Image("TouchPanel", canvas.transform).gameObject, EventTriggerType.PointerDown, controller.OnPointerDown);
        }
    }
}
