// The motorman run: "Main" with MortormanModeController, its cockpit (lever, speed meter, light,
// horn, back) and the announcement buttons wired to goTrackScene's PlayDtmf handlers; the object
// carrying goTrackScene; the announcement player IRModeSoundManager.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class MotormanScene : ILayout
    {
        /// <summary>
        /// Registers Build for Scenes.MortormanMode; the engine runs Build to create the whole
        /// scene.
        /// </summary>
        public void Register()
        {
            Engine.RegisterScene(Scenes.MortormanMode, Build);
        }

        static void Build()
        {
            // The announcement player gets its own root node, outside the Main canvas.
            Node("AnnounceSound").AddComponent<IRModeSoundManager>();
            // track is kept because the twelve announce buttons at the end call its PlayDtmf
            // methods.
            var track = Node("TrackScene").AddComponent<goTrackScene>();

            GameObject main = Canvas("Main");
            var controller = main.AddComponent<MortormanModeController>();
            Transform cockpit = Node("Cockpit", main.transform, false).transform;
            // Set returns the object it was given, so a new view can be filled and handed to the
            // controller in one expression, as below.
            Set(controller, "cockpit", cockpit.gameObject);

            Slider lever = Node("Lever", cockpit).AddComponent<Slider>();
            lever.minValue = 0;
            lever.maxValue = 2;
            // With whole numbers on, the lever has three positions, 0, 1 and 2, and it starts at
            // 1, the middle.
            lever.wholeNumbers = true;
            lever.value = 1;
            // The persistent listener passes the Slider itself to OnChangeLeverValue, not the new
            // float. It is added after the start value is set, so setting 1 does not call the
            // controller.
            UnityEventTools.AddObjectPersistentListener(lever.onValueChanged, controller.OnChangeLeverValue, lever);
            Set(controller, "leverview", Set(lever.gameObject.AddComponent<LeverHandleView>(), "lever", lever));

            GameObject meter = Image("SpeedMeter", cockpit).gameObject;
            Set(controller, "meterView", Set(meter.AddComponent<SpeedMeterView>(), "needle", Image("Needle", meter.transform).transform));

            GameObject light = Image("LightImage", cockpit, false).gameObject;
            // LightView sits on the cockpit object itself; the light image is only its lightImage
            // field.
            Set(controller, "lightview", Set(cockpit.gameObject.AddComponent<LightView>(), "lightImage", light));
            Button("LightButton", cockpit, controller.OnChangeLight, "ライト");
            Button("HornButton", cockpit, controller.OnClickHornButton, "警笛");
            Button("BackButton", cockpit, controller.OnTouchBackPanel, "もどる");

            Transform pads = Node("Announce", cockpit).transform;
            UnityAction[] handlers =
            {
                track.PlayDtmf0, track.PlayDtmf1, track.PlayDtmf2, track.PlayDtmf3, track.PlayDtmf4, track.PlayDtmf5,
                track.PlayDtmf6, track.PlayDtmf7, track.PlayDtmf8, track.PlayDtmf9, track.PlayDtmfKM, track.PlayDtmfSP,
            };
            string[] names = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "KM", "SP" };
            // handlers and names are parallel arrays: index 10, for example, makes button
            // "DtmfKM", labelled "KM", which calls PlayDtmfKM.
            for (int i = 0; i < handlers.Length; i++) Button("Dtmf" + names[i], pads, handlers[i], names[i]);
        }
    }
}
