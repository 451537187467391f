/*
 * Recording loops over a one-second clip, so the write position wraps every 44100 samples, and
 * GetLatestData reads the window that ends at that position.
 */
using UnityEngine;

/// <summary>
/// 端末のマイクをループするAudioClipに録音する。goDTMFAnalysisが最新の音を読む
/// </summary>
public class goMicrophoneSource : MonoBehaviour
{
    /// <summary>
    /// 録音の周波数
    /// </summary>
    public const int Frequency = 44100;

    private const int ClipLengthSec = 1;

    private string _device;
    private AudioClip _clip;

    public void MicStart()
    {
        // マイクのない端末では何もしない
        if (Microphone.devices.Length == 0)
        {
            return;
        }
        _device = Microphone.devices[0];
        _clip = Microphone.Start(_device, true, ClipLengthSec, Frequency);
    }

    public void MicStop()
    {
        if (_clip == null)
        {
            return;
        }
        Microphone.End(_device);
        _clip = null;
    }

    /// <summary>
    /// 最後に録音されたdata.Length個の音を古い順に詰める。録音していなければfalse
    /// </summary>
    public bool GetLatestData(float[] data)
    {
        if (_clip == null || !Microphone.IsRecording(_device))
        {
            return false;
        }
        // Example: position 1000 with 1764 wanted gives -764, moved to 43336; Unity's GetData
        // wraps past the clip's end back to its start.
        int offset = Microphone.GetPosition(_device) - data.Length;
        if (offset < 0)
        {
            offset += _clip.samples;
        }
        // 先頭を越えた分はクリップの末尾から読む
        return _clip.GetData(data, offset);
    }
}
