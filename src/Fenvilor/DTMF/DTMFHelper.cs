/*
 * Wraps DTMF tone detection from the microphone as a singleton that raises OnTrig for each pad
 * code reported as triggered. A scene calls Ready first, which attaches the analysis component and
 * picks up the microphone component on the same object. Run and Stop then switch the microphone
 * and the per-frame polling on and off. Instance creates the helper from the Prefabs/DTMFHelper
 * resource when none exists, so that prefab must carry a goMicrophoneSource.
 */
using System;
using UnityEngine;

namespace Fenvilor.DTMF
{
    //オブジェクトに付けて常駐させましょう
    public class DTMFHelper : MonoBehaviour
    {
        private static DTMFHelper instance;
        public static DTMFHelper Instance
        {
            get
            {
                // Instantiating runs Awake, which already sets instance; the GetComponent
                // assignment below yields the same object.
                if (instance == null)
                {
                    //シーンにインスタンスがなかったらプレハブから生成してあげる
                    var prefab = Resources.Load<GameObject>("Prefabs/DTMFHelper");
                    prefab = Instantiate(prefab);
                    instance = prefab.GetComponent<DTMFHelper>();
                }
                return instance;
            }
        }

        public event Action<goDTMFAnalysis.ePadCode> OnTrig;

        private goDTMFAnalysis analysis;
        private goMicrophoneSource microphone;
        private bool isRunning;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            if (isRunning)
            {
                // Pad codes 0 to 11 are polled every frame. Several may fire in one frame, each as
                // its own event.
                int max = 12;
                for (int i = 0; i < max; i++)
                {
                    //トリガー状態だったらイベントを発火
                    if (analysis.IsPadTrig((goDTMFAnalysis.ePadCode)i))
                    {
                        // Copying the delegate first means a handler removed between the null
                        // check and the call cannot cause a null invoke.
                        var onTrig = OnTrig;
                        if (onTrig != null)
                        {
                            onTrig((goDTMFAnalysis.ePadCode)i);
                        }
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Stop returns early when not running, so destroying the helper before Run does not
            // touch the microphone.
            instance = null;
            Stop();
        }

        //Readyはどこのシーンになくてはならないので、こちらで共通で呼ぶ
        public void Ready(Action onReady)
        {
            // Each call adds another analysis component. The callback runs synchronously once both
            // components are set.
            analysis = gameObject.AddComponent<goDTMFAnalysis>();
            microphone = gameObject.GetComponent<goMicrophoneSource>();
            onReady.Invoke();
        }

        public void Run()
        {
            // Run needs Ready to have been called, because it uses the microphone found there.
            // Repeated calls are ignored.
            if (isRunning) { return; }

            isRunning = true;
            microphone.MicStart();
        }

        public void Stop()
        {
            if (!isRunning) { return; }

            isRunning = false;
            microphone.MicStop();
        }
    }
}
