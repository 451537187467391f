// Stand-in for the video-player plugin's MediaPlayerCtrl (a MonoBehaviour playing a movie file into
// a texture). It plays what the video recorder stand-in writes: JPEG frames one after another, 15 a
// second, which give the duration. OnReady comes on Load; the first frame and the end come as it
// plays, in game time. Each frame lands on the RawImages of the objects in m_TargetMaterial.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, PLAYING, PAUSED }

    const int FramesPerSecond = 15;

    /// <summary>The objects whose RawImage shows the movie (set in the scene).</summary>
    public GameObject[] m_TargetMaterial = new GameObject[0];

    public Action OnReady;
    public Action OnVideoFirstFrameReady;
    public Action OnEnd;

    List<byte[]> m_Frames = new List<byte[]>();
    MEDIAPLAYER_STATE m_State = MEDIAPLAYER_STATE.NOT_READY;
    float m_Position;
    int m_Shown = -1;
    bool m_FirstFrameDone;
    Texture2D m_Texture;

    public void Load(string path)
    {
        Stop();
        m_Frames = File.Exists(path) ? SplitFrames(File.ReadAllBytes(path)) : new List<byte[]>();
        m_FirstFrameDone = false;
        if (m_Frames.Count == 0)
        {
            Debug.LogError("MediaPlayerCtrl: no movie in " + path);
            return;
        }
        if (OnReady != null) OnReady();
    }

    public void Play() { if (m_Frames.Count > 0) m_State = MEDIAPLAYER_STATE.PLAYING; }

    public void Pause() { if (m_State == MEDIAPLAYER_STATE.PLAYING) m_State = MEDIAPLAYER_STATE.PAUSED; }

    public void Stop()
    {
        m_State = MEDIAPLAYER_STATE.NOT_READY;
        m_Position = 0;
        m_Shown = -1;
    }

    public void SeekTo(int ms) { m_Position = Mathf.Clamp(ms / 1000f, 0f, GetDuration() / 1000f); }

    public int GetDuration() { return m_Frames.Count * 1000 / FramesPerSecond; }

    public int GetSeekPosition() { return (int)(m_Position * 1000); }

    public MEDIAPLAYER_STATE GetCurrentState() { return m_State; }

    void Update()
    {
        if (m_State != MEDIAPLAYER_STATE.PLAYING) return;
        int frame = (int)(m_Position * FramesPerSecond);
        if (frame >= m_Frames.Count)
        {
            Stop();
            if (OnEnd != null) OnEnd();
            return;
        }
        if (frame != m_Shown) Show(frame);
        m_Position += Time.deltaTime;
    }

    void Show(int frame)
    {
        m_Shown = frame;
        if (m_Texture == null) m_Texture = new Texture2D(1, 1);
        m_Texture.LoadImage(m_Frames[frame]);
        foreach (var target in m_TargetMaterial)
        {
            var raw = target == null ? null : target.GetComponent<RawImage>();
            if (raw != null) raw.texture = m_Texture;
        }
        if (!m_FirstFrameDone)
        {
            m_FirstFrameDone = true;
            if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
        }
    }

    /// <summary>The JPEGs in the data: each from its start marker to its end marker; bytes between are skipped.</summary>
    static List<byte[]> SplitFrames(byte[] d)
    {
        var frames = new List<byte[]>();
        int i = 0;
        while (true)
        {
            while (i + 1 < d.Length && !(d[i] == 0xFF && d[i + 1] == 0xD8)) i++;
            if (i + 1 >= d.Length) return frames;
            int start = i;
            i += 2;
            // Marker segments, by their lengths, up to the scan; in the scan 0xFF 0xD9 can only be the end.
            while (i + 3 < d.Length && d[i] == 0xFF && d[i + 1] != 0xD9)
            {
                bool scan = d[i + 1] == 0xDA;
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
                if (scan) break;
            }
            while (i + 1 < d.Length && !(d[i] == 0xFF && d[i + 1] == 0xD9)) i++;
            if (i + 1 >= d.Length) return frames;
            i += 2;
            var frame = new byte[i - start];
            Array.Copy(d, start, frame, 0, frame.Length);
            frames.Add(frame);
        }
    }
}
