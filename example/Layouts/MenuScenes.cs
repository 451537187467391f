// The menu and the screens it opens first: Menu, Howto, MasconCaution and MortormanModeCaution.
using Fenvilor.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class MenuScenes : ILayout
    {
        const string Click = "Sound/31";

        public void Register()
        {
            Engine.RegisterScene(Scenes.Menu, Menu);
            Engine.RegisterScene(Scenes.Howto, Howto);
            Engine.RegisterScene(Scenes.MasconCaution, MasconCaution);
            Engine.RegisterScene(Scenes.MortormanModeCaution, MortormanModeCaution);
        }

        static void Menu()
        {
            AudioSource bgm = Bgm();
            GameObject canvas = Canvas("Canvas");
            GameObject node = Node("MenuController", canvas.transform);
            Audio(node, Click);
            var controller = node.AddComponent<MenuController>();
            var view = node.AddComponent<MenuView>();
            Set(controller, "view", view);
            Set(controller, "source", bgm);
            Label("Title", canvas.transform, "メニュー");
            Transform content = Scroll("MenuScroll", canvas.transform);
            Set(view, "controlModeButton", MenuItem("DriveButton", content, "うんてんする"));
            Set(view, "mortormanModeButton", MenuItem("MortormanButton", content, "機関士モード"));
            Set(view, "videoButton", MenuItem("VideoButton", content, "ビデオをみる"));
            Set(view, "howtoButton", MenuItem("HowtoButton", content, "あそびかた"));
            Set(view, "appOptionButton", MenuItem("OptionButton", content, "せってい"));
        }

        static void Howto()
        {
            GameObject canvas = Canvas("Canvas");
            Audio(canvas, Click);
            var controller = canvas.AddComponent<HowToController>();
            GameObject pages = Node("Pages", canvas.transform);
            string[] texts = { "スマートフォンで電車をうごかそう。", "レバーでスピードをかえられます。", "マスコンでもうごかせます。" };
            for (int i = 0; i < texts.Length; i++)
            {
                Label("Text", Image("Page" + (i + 1), pages.transform).transform, texts[i]);
            }
            Set(controller, "bgGroup", pages);
            Set(controller, "nextButton", Pressable(Button("NextButton", canvas.transform, controller.OnClickNext, "つぎへ")));
            Set(controller, "prevButton", Pressable(Button("PrevButton", canvas.transform, controller.OnClickPrev, "まえへ")));
            Pressable(Button("MasconButton", canvas.transform, controller.OnClickMasconDetail, "マスコンについて"));
            Pressable(Button("BackButton", canvas.transform, controller.OnClickBack, "もどる"));
        }

        static void MasconCaution()
        {
            GameObject canvas = Canvas("Canvas");
            Audio(canvas, Click);
            var controller = canvas.AddComponent<CautionController>();
            Transform content = Scroll("CautionScroll", canvas.transform);
            Label("Text", content, "マスコンを使うときは、スマートフォンのマイクにマスコンの音がとどくようにしてください。");
            Set(controller, "nextButton", ScrollButton("NextButton", content, "確認してすすむ"));
            Set(controller, "webButton", ScrollButton("WebButton", content, "新着情報"));
        }

        static void MortormanModeCaution()
        {
            GameObject canvas = Canvas("Canvas");
            Audio(canvas, Click);
            var controller = canvas.AddComponent<MortormanCautionController>();
            Transform content = Scroll("CautionScroll", canvas.transform);
            Label("Text", content, "機関士モードでは電車はうごきません。画面の中の電車を運転してください。");
            Set(controller, "nextButton", ScrollButton("NextButton", content, "つぎへ"));
        }

        /// <summary>A ScrollRect; returns its content, where the items go.</summary>
        static Transform Scroll(string name, Transform parent)
        {
            var scroll = Node(name, parent).AddComponent<ScrollRect>();
            scroll.content = Node("Content", scroll.transform).AddComponent<RectTransform>();
            return scroll.content;
        }

        /// <summary>A menu item: its face ("Mask") sinks while pressed (MenuButton, through EventTrigger).</summary>
        static ButtonInScrollRect MenuItem(string name, Transform parent, string label)
        {
            GameObject go = Node(name, parent);
            var button = go.AddComponent<ButtonInScrollRect>();
            var look = go.AddComponent<MenuButton>();
            GameObject mask = Image("Mask", go.transform).gameObject;
            Label("Text", mask.transform, label);
            Set(look, "mask", mask);
            Trigger(go, EventTriggerType.PointerDown, look.OnDown);
            Trigger(go, EventTriggerType.PointerUp, look.OnUp);
            return button;
        }

        /// <summary>A button in a scrolled page: its face moves while pressed (MoveButton).</summary>
        static ButtonInScrollRect ScrollButton(string name, Transform parent, string label)
        {
            GameObject go = Node(name, parent);
            var button = go.AddComponent<ButtonInScrollRect>();
            GameObject face = Image("Face", go.transform).gameObject;
            Label("Text", face.transform, label);
            Move(go, face);
            return button;
        }

        static GameObject Pressable(Button button)
        {
            Move(button.gameObject, button.transform.Find("Text").gameObject);
            return button.gameObject;
        }

        static void Move(GameObject go, GameObject target)
        {
            var move = go.AddComponent<MoveButton>();
            Set(move, "target", target);
            Set(move, "diffPosition", new Vector3(0f, -8f, 0f));
        }
    }
}
