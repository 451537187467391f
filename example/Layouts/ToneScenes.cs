// The tone and sound developer scenes DTMFTest, UdpDtmfTest, UdpDtmfTest2 and SoundTest, and the prefab
// Prefabs/DTMFHelper.
using System.Collections.Generic;
using Fenvilor.DTMF;
using Fenvilor.Sound;
using UnityEngine;
using UnityEngine.UI;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class ToneScenes : ILayout
    {
        public void Register()
        {
            // The prefab builder returns a new node carrying both DTMFHelper and
            // goMicrophoneSource.
            Engine.RegisterPrefab("Prefabs/DTMFHelper", () =>
            {
                GameObject helper = Node("DTMFHelper");
                helper.AddComponent<DTMFHelper>();
                helper.AddComponent<goMicrophoneSource>();
                return helper;
            });
            Engine.RegisterScene("DTMFTest", DTMFTest);
            Engine.RegisterScene("UdpDtmfTest", UdpDtmfTest);
            // UdpDtmfTest2 has no buttons: it has just the controller and the picture in its image
            // field.
            Engine.RegisterScene("UdpDtmfTest2", () =>
            {
                GameObject canvas = Canvas("Canvas");
                Set(canvas.AddComponent<UdpDtmfTest2Controller>(), "image", Picture(canvas));
            });
            Engine.RegisterScene("SoundTest", SoundTest);
        }

        /// <summary>
        /// Only DTMFTest and SoundTest call this; the canvas-only scenes here get no camera node.
        /// </summary>
        static void MainCamera()
        {
            GameObject camera = Node("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
        }

        static void DTMFTest()
        {
            MainCamera();
            // DTMFTest has no canvas; its controller sits on a plain node beside the camera.
            Node("DTMFTest").AddComponent<DTMFTestController>();
        }

        /// <summary>The camera picture of the two UDP screens.</summary>
        static RawImage Picture(GameObject canvas) { return Node("Image", canvas.transform).AddComponent<RawImage>(); }

        static void UdpDtmfTest()
        {
            GameObject canvas = Canvas("Canvas");
            Transform c = canvas.transform;
            var test = canvas.AddComponent<UdpDtmfTestController>();
            // Uses the same picture as UdpDtmfTest2, joined here by six buttons that call the
            // controller's connect, receive and DTMF methods directly.
            Set(test, "image", Picture(canvas));
            Button("ConnectButton", c, test.Connect, "Connect");
            Button("StartReceiveButton", c, test.StartReceive, "Start receive");
            Button("StopReceiveButton", c, test.StopReceieve, "Stop receive");
            Button("DtmfReadyButton", c, test.DtmfReady, "DTMF ready");
            Button("DtmfRunButton", c, test.DtmfRun, "DTMF run");
            Button("DtmfStopButton", c, test.DtmfStop, "DTMF stop");
        }

        static void SoundTest()
        {
            MainCamera();
            GameObject canvas = Canvas("Canvas");
            var test = canvas.AddComponent<SoundTest>();
            var sounds = new List<SE>();
            // Loads Sound/SoundTest/se1, se2 and se3. Resources.Load gives null for a missing
            // clip, and that SE is still added.
            foreach (string name in new[] { "se1", "se2", "se3" })
            {
                sounds.Add(new SE { Clip = Resources.Load<AudioClip>("Sound/SoundTest/" + name) });
            }
            Set(test, "sounds", sounds);
            // The source gets its own node, with null passed as the clip path.
            Set(test, "source", Audio(Node("AudioSource"), null));
            // The three buttons sit straight on the canvas and call SoundTest directly.
            Button("PlayButton", canvas.transform, test.OnClickPlay, "Play");
            Button("PlayForSourceButton", canvas.transform, test.OnClickPlayForSource, "PlayForSource");
            Button("MicButton", canvas.transform, test.OnClickMic, "Mic");
        }
    }
}
