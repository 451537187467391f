// The drive scene ControlMode (ControlModeController, its model's named objects and its views) and the
// weather prefabs WeatherComponent references: Weather/Rain, Weather/Fog, Weather/Snow, Weather/Thunder
// and Weather/RainDrop.
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class ControlModeScene : ILayout
    {
        static readonly string[] Weathers = { "Rain", "Fog", "Snow", "Thunder" };

        public void Register()
        {
            foreach (string name in Weathers)
            {
                Engine.RegisterPrefab("Weather/" + name, () => Weather(name));
            }
            Engine.RegisterPrefab("Weather/RainDrop", () =>
            {
                GameObject drop = Node("RainDrop");
                drop.AddComponent<SpriteRenderer>();
                drop.AddComponent<Animator>();
                return drop;
            });
            Engine.RegisterScene(Scenes.ControlMode, ControlMode);
        }

        /// <summary>A weather effect: its particle systems and the sprite that fades it out.</summary>
        static GameObject Weather(string name)
        {
            GameObject root = Node(name);
            if (name == "Thunder") root.transform.position = new Vector3(0f, 5f, 10f);
            Node("Particle", root.transform).AddComponent<ParticleSystem>();
            Node("SubParticle", root.transform).AddComponent<ParticleSystem>();
            Node("Cover", root.transform).AddComponent<TweenAlphaSprite>();
            return root;
        }

        static void ControlMode()
        {
            GameObject mainCamera = Node("Main Camera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<AudioListener>();
            Node("DriverCamera").AddComponent<Camera>();
            Node("WindowCamera").AddComponent<Camera>();

            var weather = Node("ParticleObject").AddComponent<WeatherComponent>();
            foreach (string name in Weathers)
            {
                Set(weather, name.ToLowerInvariant() + "Obj", Resources.Load<GameObject>("Weather/" + name));
            }
            Set(weather, "rainDropObj", Resources.Load<GameObject>("Weather/RainDrop"));

            GameObject timeFilter = Canvas("TimeFilterObject");
            var filter = timeFilter.AddComponent<TimeFilterComponent>();
            Set(filter, "sunsetFilter", Image("SunsetFilter", timeFilter.transform, false));
            Set(filter, "nightFilter", Image("NightFilter", timeFilter.transform, false));

            GameObject driveSE = Node("DriveSE");
            var sounds = driveSE.AddComponent<DriverSoundComponent>();
            Set(sounds, "source", Audio(driveSE, null));
            Set(sounds, "stopClip", Resources.Load<AudioClip>("Sound/drive_stop"));
            Set(sounds, "slowClip", Resources.Load<AudioClip>("Sound/drive_slow"));
            Set(sounds, "fastClip", Resources.Load<AudioClip>("Sound/drive_fast"));

            Transform c = Canvas("Canvas").transform;
            GameObject node = Node("ControlModeController", c);
            var controller = node.AddComponent<ControlModeController>();
            node.AddComponent<TrainSleepChecker>();

            RawImage picture = Node("CameraImage", c).AddComponent<RawImage>();
            Set(controller, "image", picture);

            GameObject light = Node("Light", c);
            Image lightImage = Image("LightImage", light.transform, false);
            Set(controller, "lightView", Set(light.AddComponent<LightView>(), "lightImage", lightImage.gameObject));

            // The driver's cockpit and the window view's sheet, swapped by CockpitView on a camera change.
            Transform driverUI = Node("DriverUI", c).transform;
            GameObject cockpitImage = Image("cockpitImage", driverUI).gameObject;
            GameObject meter = Node("SpeedMeter", driverUI);
            Set(controller, "meterView", Set(meter.AddComponent<SpeedMeterView>(), "needle", Image("Needle", meter.transform).transform));
            Button horn = Button("HornButton", driverUI, null, "警笛");
            // Held down, the horn sounds on: UGUILongPress calls its handler on the press and every frame after.
            UnityEventTools.AddPersistentListener(horn.gameObject.AddComponent<UGUILongPress>()._onLongPress, controller.OnClickHornButton);
            Button lightButton = Button("LightButton", driverUI, controller.OnClickLightButton, "ライト");
            Transform windowUI = Node("WindowUI", c).transform;
            GameObject windowSheet = Image("WindowSheet", windowUI).gameObject;

            var cockpit = Node("Cockpit", c).AddComponent<CockpitView>();
            Set(cockpit, "driverUIObj", new List<GameObject> { cockpitImage, meter, horn.gameObject, lightButton.gameObject });
            Set(cockpit, "windowUIObj", new List<GameObject> { windowSheet });
            Set(cockpit, "jpegImage", picture);
            Set(cockpit, "lightImage", lightImage);
            Set(controller, "cockpitView", cockpit);

            // The touch controls a mascon replaces: the lever and the camera switch.
            Transform controlUI = Node("ControlUI", c).transform;
            Slider lever = Lever(controlUI, controller);
            Set(controller, "leverView", Set(lever.gameObject.AddComponent<LeverHandleView>(), "lever", lever));
            Slider cameraSwitch = CameraSwitch(controlUI, controller);
            Set(controller, "driverBtnAnim", cameraSwitch.gameObject.AddComponent<Animator>());
            Set(controller, "modeUIObj", new List<GameObject> { lever.gameObject, cameraSwitch.gameObject });
            Button("BackButton", controlUI, controller.OnTouchBackPanel, "もどる");

            Transform info = Node("InfoUI", c).transform;
            GameObject time = Node("TimeView", info);
            Set(controller, "timeView", Set(time.AddComponent<Timeview>(), "timeText", Label("Text", time.transform, "")));
            GameObject weatherLabel = Node("WeatherView", info);
            Set(controller, "weatherView", Set(weatherLabel.AddComponent<WeatherView>(), "weatherText", Label("Text", weatherLabel.transform, "はれ")));

            GameObject movieToggle = RecordButton(c, controller);
            Set(controller, "movieToggle", movieToggle);

            Set(controller, "videoManager", VideoManager(c, controller));

            var convert = Node("RecordConvertDialog", c).AddComponent<RecordConverDialogView>();
            GameObject convertPanel = Node("ConvertPanel", convert.transform);
            Label("Text", convertPanel.transform, "動画を変換しています");
            Set(convert, "dialog", convertPanel);

            GameObject drunk = Node("DrunkFilter", c);
            var filters = new List<RectTransform> { Image("FilterTop", drunk.transform).rectTransform, Image("FilterBottom", drunk.transform).rectTransform };
            Set(drunk.AddComponent<DrunkFilterView>(), "listFilterTransform", filters);

            // Everything the dream door hides: all but the movie's own object.
            Set(controller, "dreamDoorDisableObj", new List<GameObject> {
                picture.gameObject, light, driverUI.gameObject, windowUI.gameObject, controlUI.gameObject,
                info.gameObject, movieToggle, drunk });
        }

        /// <summary>The lever (0 fast, 1 slow, 2 stop, 3 back): moving it changes the gear; a tap resends it.</summary>
        static Slider Lever(Transform parent, ControlModeController controller)
        {
            var lever = Node("Lever", parent).AddComponent<Slider>();
            lever.minValue = 0;
            lever.maxValue = 3;
            lever.wholeNumbers = true;
            lever.value = ControlModeModel.GearValueStop;
            UnityEventTools.AddObjectPersistentListener<Slider>(lever.onValueChanged, controller.OnChangeLeverValue, lever);
            var tap = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            UnityEventTools.AddObjectPersistentListener<Slider>(tap.callback, controller.OnValueChange, lever);
            lever.gameObject.AddComponent<EventTrigger>().triggers.Add(tap);
            return lever;
        }

        /// <summary>The camera switch: moved to its other end it changes the camera; a tap resends the current one.</summary>
        static Slider CameraSwitch(Transform parent, ControlModeController controller)
        {
            var cameraSwitch = Node("CameraButton", parent).AddComponent<Slider>();
            cameraSwitch.wholeNumbers = true;
            UnityEventTools.AddVoidPersistentListener(cameraSwitch.onValueChanged, controller.OnClickCameraButton);
            Trigger(cameraSwitch.gameObject, EventTriggerType.PointerClick, controller.OnTapCameraButton);
            return cameraSwitch;
        }

        /// <summary>The record toggle: pressed it turns recording on or off, its click resends the train's record command.</summary>
        static GameObject RecordButton(Transform parent, ControlModeController controller)
        {
            GameObject go = Node("MovieToggle", parent);
            go.AddComponent<Image>();
            var view = go.AddComponent<RecordButtonView>();
            Node("RecLamp", go.transform).AddComponent<Animator>();
            Text time = Label("RecTime", go.transform, "00:00");
            time.gameObject.SetActive(false);
            Set(view, "timeText", time);
            var trigger = go.AddComponent<EventTrigger>();
            var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            UnityEventTools.AddObjectPersistentListener<RecordButtonView>(down.callback, controller.OnDownMovieButton, view);
            var click = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            UnityEventTools.AddObjectPersistentListener<RecordButtonView>(click.callback, controller.OnTapMovieButton, view);
            trigger.triggers.Add(down);
            trigger.triggers.Add(click);
            return go;
        }

        /// <summary>The dream door's movie player, its screen and the warp (a tap ends the warp).</summary>
        static GameObject VideoManager(Transform parent, ControlModeController controller)
        {
            GameObject go = Node("VideoManager", parent);
            var player = go.AddComponent<MediaPlayerCtrl>();
            var view = go.AddComponent<MoviePlayView>();
            RawImage screen = Node("MovieScreen", go.transform, false).AddComponent<RawImage>();
            player.m_TargetMaterial = new[] { screen.gameObject };
            Button warp = Button("Warp", go.transform, controller.StopWarp);
            warp.gameObject.AddComponent<Image>();
            warp.gameObject.SetActive(false);
            Set(view, "player", player);
            Set(view, "screen", screen);
            Set(view, "warp", warp.gameObject);
            return go;
        }
    }
}
