// The tone and sound developer scenes DTMFTest and SoundTest, and the prefab Prefabs/DTMFHelper.
using System.Collections.Generic;
using Fenvilor.DTMF;
using Fenvilor.Sound;
using UnityEngine;
using static Fenvilor.Example.Layout;

namespace Fenvilor.Example.Layouts
{
    public class ToneScenes : ILayout
    {
        public void Register()
        {
            Engine.RegisterPrefab("Prefabs/DTMFHelper", () =>
            {
                GameObject helper = Node("DTMFHelper");
                helper.AddComponent<DTMFHelper>();
                helper.AddComponent<goMicrophoneSource>();
                return helper;
            });
            Engine.RegisterScene("DTMFTest", DTMFTest);
            Engine.RegisterScene("SoundTest", SoundTest);
        }

        static void MainCamera()
        {
            GameObject camera = Node("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
        }

        static void DTMFTest()
        {
            MainCamera();
            Node("DTMFTest").AddComponent<DTMFTestController>();
        }

        static void SoundTest()
        {
            MainCamera();
            GameObject canvas = Canvas("Canvas");
            var test = canvas.AddComponent<SoundTest>();
            var sounds = new List<SE>();
            foreach (string name in new[] { "se1", "se2", "se3" })
            {
                sounds.Add(new SE { Clip = Resources.Load<AudioClip>("Sound/SoundTest/" + name) });
            }
            Set(test, "sounds", sounds);
            Set(test, "source", Audio(Node("AudioSource"), null));
            Button("PlayButton", canvas.transform, test.OnClickPlay, "Play");
            Button("PlayForSourceButton", canvas.transform, test.OnClickPlayForSource, "PlayForSource");
            Button("MicButton", canvas.transform, test.OnClickMic, "Mic");
        }
    }
}
