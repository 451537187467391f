/*
 * Start makes sure a microphone component exists before adding the analyser, whose Awake, run by
 * AddComponent, looks the microphone up; then recording starts.
 */
using Framework;

/// <summary>
/// マイクで聞いたコントローラーのボタンを返す。同じオブジェクトのマイクを開始時から録音する
/// </summary>
public class goDTMFManager : goSingletonBehaviour<goDTMFManager>
{
    private goDTMFAnalysis _analysis;

    private void Start()
    {
        goMicrophoneSource microphone = GetComponent<goMicrophoneSource>();
        if (microphone == null)
        {
            microphone = gameObject.AddComponent<goMicrophoneSource>();
        }
        _analysis = gameObject.AddComponent<goDTMFAnalysis>();
        microphone.MicStart();
    }

    public bool IsPadTrig(goDTMFAnalysis.ePadCode padCode)
    {
        return _analysis != null && _analysis.IsPadTrig(padCode);
    }
}
