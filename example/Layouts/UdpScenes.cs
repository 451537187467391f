// The train-link scenes: UdpTest (UdpTestController), MovieSaveTest (UdpTest's controls, a record
// toggle and the convert dialog) and Driving (goDrivingScene), with the prefabs they load:
// Prefabs/UdpHelper, Driving/MainCamera, Canvas/bg_Canvas and Canvas/cockpit_Canvas.
using System;
using Fenvilor.Udp;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class UdpScenes : ILayout
    {
        public void Register()
        {
            // UdpTest returns its canvas transform for MovieSave's use; here the lambda only
            // builds the scene.
            Engine.RegisterScene("UdpTest", () => UdpTest());
            Engine.RegisterScene("MovieSaveTest", MovieSave);
            // Driving's builder makes only the goDrivingScene node.
            Engine.RegisterScene("Driving", () => Node("DrivingScene").AddComponent<goDrivingScene>());
            Engine.RegisterPrefab("Prefabs/UdpHelper", () =>
            {
                GameObject go = Node("UdpHelper");
                // Resources.Load returns null if this TextAsset is missing, and null is then what
                // jpgHeader gets.
                Set(go.AddComponent<UdpHelper>(), "jpgHeader", Resources.Load<TextAsset>("Jasc_CF35_Header"));
                return go;
            });
            Engine.RegisterPrefab("Driving/MainCamera", () =>
            {
                GameObject go = Node("MainCamera");
                // The MainCamera tag is what Unity's Camera.main looks up.
                go.tag = "MainCamera";
                go.AddComponent<Camera>();
                return go;
            });
            Engine.RegisterPrefab("Canvas/bg_Canvas", BgCanvas);
            Engine.RegisterPrefab("Canvas/cockpit_Canvas", CockpitCanvas);
        }

        /// <summary>
        /// Builds the link screen and returns the canvas transform, so MovieSave can add more to
        /// the same canvas.
        /// </summary>
        static Transform UdpTest()
        {
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            var controller = canvas.AddComponent<UdpTestController>();
            Set(controller, "image", Node("Image", c).AddComponent<RawImage>());
            Button("CameraA", c, controller.OnClickCameraA, "Camera A");
            Button("CameraB", c, controller.OnClickCameraB, "Camera B");
            Button("Start", c, controller.OnClickStart, "Start");
            Button("Stop", c, controller.OnClickStop, "Stop");
            return c;
        }

        /// <summary>The recording needs the link: UdpTest's screen, plus the record toggle and the convert dialog.</summary>
        static void MovieSave()
        {
            Transform c = UdpTest();
            // MovieSaveTest joins UdpTestController on the same canvas rather than replacing it.
            var test = c.gameObject.AddComponent<MovieSaveTest>();
            Toggle record = Toggle("Record", c, null, "REC");
            // The toggle is made with no handler. This persistent listener passes the toggle
            // itself to OnMovieSave, not its bool.
            UnityEventTools.AddObjectPersistentListener<Toggle>(record.onValueChanged, test.OnMovieSave, record);
            var convert = Node("RecordConvertDialog", c).AddComponent<RecordConverDialogView>();
            // The panel made with false is a child of the view, and the panel, not the view's own
            // object, goes into the dialog field.
            GameObject convertPanel = Node("ConvertPanel", convert.transform, false);
            Label("Text", convertPanel.transform, "動画を変換しています");
            Set(convert, "dialog", convertPanel);
        }

        /// <summary>The camera picture (a sprite whose texture takes each frame) and the snow layer over it.</summary>
        static GameObject BgCanvas()
        {
            GameObject root = Canvas("bg_Canvas");
            var texture = new Texture2D(2, 2) { name = "bg" };
            Image bg = Image("bg_image", root.transform);
            // The sprite covers the whole 2×2 texture, with rect (0, 0, 2, 2) pivoted at its
            // centre (0.5, 0.5).
            bg.sprite = Sprite.Create(texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            // Each image gets its own new material on the UI/Default shader, so bgMaterial and
            // eftMaterial can be changed separately.
            bg.material = new Material(Shader.Find("UI/Default")) { name = "bgMaterial" };
            // eft_image is made after bg_image, so it is drawn over it.
            Image("eft_image", root.transform).material = new Material(Shader.Find("UI/Default")) { name = "eftMaterial" };
            return root;
        }

        /// <summary>One child per goUICockpitIndicator.eUIObject; the indicator wires the buttons itself.</summary>
        static GameObject CockpitCanvas()
        {
            GameObject root = Canvas("cockpit_Canvas");
            // Enum.GetNames lists the names in order of the members' values, so the children
            // follow that order.
            foreach (string name in Enum.GetNames(typeof(goUICockpitIndicator.eUIObject)))
            {
                // The suffix picks the kind: a name ending _button gets a Button with no handler,
                // _text gets an empty label, and any other name gets an Image.
                if (name.EndsWith("_button")) Button(name, root.transform, null);
                else if (name.EndsWith("_text")) Label(name, root.transform, "");
                else Image(name, root.transform);
            }
            return root;
        }
    }
}
