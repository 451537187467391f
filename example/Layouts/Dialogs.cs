// The popup prefabs: Prefabs/TemplatePopupCanvas and Prefabs/SSID_AndroidPopupCanvas.
using UnityEngine;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class Dialogs : ILayout
    {
        public void Register()
        {
            Engine.RegisterPrefab("Prefabs/TemplatePopupCanvas", () => Popup("TemplatePopupCanvas", "", "", "はい", "いいえ"));
            Engine.RegisterPrefab("Prefabs/SSID_AndroidPopupCanvas", () => Popup("SSID_AndroidPopupCanvas", "SSID",
                "SSIDを変更しました。端末のWiFi設定から新しいSSIDに接続してください。", "設定を開く", "閉じる"));
        }

        static GameObject Popup(string name, string title, string message, string yes, string no)
        {
            GameObject root = Canvas(name);
            var dialog = root.AddComponent<DialogComponent>();
            Transform panel = Node("Panel", root.transform).transform;
            Set(dialog, "titleText", Label("Title", panel, title));
            Set(dialog, "dialogText", Label("Message", panel, message));
            Button(yes == "はい" ? "YesButton" : "OkButton", panel, dialog.OnClickYesButton, yes);
            Set(dialog, "noButton", Button(no == "いいえ" ? "NoButton" : "CloseButton", panel, dialog.OnClickNoButton, no).gameObject);
            return root;
        }
    }
}
