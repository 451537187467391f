/*
 * Update runs detection once per frame on the newest 40 ms of microphone sound and keeps the
 * previous frame's pad, so a held tone triggers only in its first frame, and a direct change to
 * another pad triggers the new one. A pad counts only when one low and one high tone each pass
 * Strongest, their powers are within MaxTwist of each other either way, and together they hold at
 * least MinShare of the mean power.
 */
using UnityEngine;

/// <summary>
/// 同じオブジェクトのgoMicrophoneSourceの最新の音からDTMFの2音(低群697〜941Hz、高群1209〜1477Hz)を
/// Goertzelフィルタで聞き分け、ボタンが聞こえ始めたフレームにだけトリガーを立てる。
/// </summary>
public class goDTMFAnalysis : MonoBehaviour
{
    // DTMFHelperが0〜11をキャストして調べるので並びを変えないこと
    public enum ePadCode
    {
        Pad0,
        Pad1,
        Pad2,
        Pad3,
        Pad4,
        Pad5,
        Pad6,
        Pad7,
        Pad8,
        Pad9,
        PadKM,  // *
        PadSP,  // #
    }

    private static readonly float[] LowHz = { 697f, 770f, 852f, 941f };
    private static readonly float[] HighHz = { 1209f, 1336f, 1477f };
    private static readonly ePadCode[,] Pads =
    {
        { ePadCode.Pad1, ePadCode.Pad2, ePadCode.Pad3 },
        { ePadCode.Pad4, ePadCode.Pad5, ePadCode.Pad6 },
        { ePadCode.Pad7, ePadCode.Pad8, ePadCode.Pad9 },
        { ePadCode.PadKM, ePadCode.Pad0, ePadCode.PadSP },
    };

    private const float WindowSec = 0.04f;      // 調べる長さ(40ms、約25Hz刻み)
    private const float MinPower = 0.0002f;     // 各音の最小パワー(振幅0.02)
    private const float MinShare = 0.6f;        // 2音が全体のパワーに占める割合
    private const float MinPeakRatio = 4f;      // 群の中で2番目の音より強い倍率(6dB)
    private const float MaxTwist = 6.3f;        // 2音のパワー差の上限(8dB)

    private goMicrophoneSource _microphone;
    /// <summary>
    /// Roughly 1764 samples at 44100 Hz; the power total and every Goertzel call read this same
    /// buffer.
    /// </summary>
    private float[] _samples = new float[(int)(goMicrophoneSource.Frequency * WindowSec)];
    private int _heard = -1;    // 最新の音で聞こえているボタン、-1はなし
    private int _trig = -1;     // このフレームで聞こえ始めたボタン

    private void Awake()
    {
        _microphone = GetComponent<goMicrophoneSource>();
    }

    private void Update()
    {
        int pad = Detect();
        // Example: pads detected over frames -1, 5, 5, -1, 5 give triggers -1, 5, -1, -1, 5.
        _trig = pad != _heard ? pad : -1;
        _heard = pad;
    }

    public bool IsPadTrig(ePadCode padCode)
    {
        return _trig == (int)padCode;
    }

    private int Detect()
    {
        if (_microphone == null || !_microphone.GetLatestData(_samples))
        {
            return -1;
        }

        float total = 0f;
        foreach (float s in _samples)
        {
            total += s * s;
        }
        // Mean square of the window; a sine of amplitude A gives A*A/2, the scale Goertzel
        // returns, so a clean two-tone signal makes low + high nearly equal to total.
        total /= _samples.Length;

        float low, high;
        int row = Strongest(LowHz, out low);
        int col = Strongest(HighHz, out high);
        if (row < 0 || col < 0 || low > high * MaxTwist || high > low * MaxTwist || low + high < total * MinShare)
        {
            return -1;
        }
        // Row is the low tone and column the high one: 770 Hz with 1336 Hz gives Pad5.
        return (int)Pads[row, col];
    }

    // 群の中で一番強く、十分大きく、他の音より際立っている周波数の番号。なければ-1
    private int Strongest(float[] hz, out float power)
    {
        int best = -1;
        power = 0f;
        float second = 0f;
        for (int i = 0; i < hz.Length; i++)
        {
            float p = Goertzel(hz[i]);
            if (p > power)
            {
                // The old maximum becomes the runner-up.
                second = power;
                power = p;
                best = i;
            }
            else if (p > second)
            {
                second = p;
            }
        }
        // Example: a peak of 0.001 with a runner-up of 0.0003 fails, since 0.001 is below 0.0003 *
        // 4 = 0.0012.
        if (power < MinPower || power < second * MinPeakRatio)
        {
            return -1;
        }
        return best;
    }

    // その周波数の成分の平均パワー(振幅Aの正弦波でA*A/2)
    private float Goertzel(float hz)
    {
        float coeff = 2f * Mathf.Cos(2f * Mathf.PI * hz / goMicrophoneSource.Frequency);
        float s1 = 0f, s2 = 0f;
        foreach (float x in _samples)
        {
            float s0 = x + coeff * s1 - s2;
            s2 = s1;
            s1 = s0;
        }
        float n = _samples.Length;
        // The squared Goertzel magnitude is about (A*n/2)^2 for a sine at this tone, so doubling
        // it and dividing by n*n gives A*A/2.
        return 2f * (s1 * s1 + s2 * s2 - coeff * s1 * s2) / (n * n);
    }
}
