// The opening screen: Opening (OpeningController with its voice, music, indicator background,
// DownLoadManager and a full-screen tap panel).
using UnityEngine;
using UnityEngine.EventSystems;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class OpeningScene : ILayout
    {
        public void Register()
        {
            Engine.RegisterScene(Scenes.Opening, Opening);
        }

        static void Opening()
        {
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            var controller = canvas.AddComponent<OpeningController>();
            Set(controller, "bgm", Bgm());
            AudioSource voice = Audio(Node("Voice"), "Sound/opening_voice");
            // playOnAwake makes Unity start the voice as soon as its source wakes with the scene,
            // without a call from the controller.
            voice.playOnAwake = true;
            Set(controller, "voice", voice);
            Image("Logo", c);
            Set(controller, "version", Label("Version", c, "Ver." + Application.version));
            Set(controller, "dlmanager", Node("DownLoadManager").AddComponent<DownLoadManager>());
            // The tap panel answers pointer release, not press. It is made after Logo and Version,
            // so as a later sibling it covers them.
            Trigger(Image("TouchPanel", c).gameObject, EventTriggerType.PointerUp, controller.OnPointerUP);
            // The indicator background is the last child of the canvas, so it draws over the tap
            // panel and everything else.
            Set(controller, "indicatorBackground", Image("IndicatorBackground", c, false).gameObject);
        }
    }
}
