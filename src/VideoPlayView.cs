using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 動画再生画面: plays a recorded file through VideoPlayHelper and MediaPlayerCtrl, shown while it
/// plays and closed at its end.
/// </summary>
public class VideoPlayView : MonoBehaviour
{
    [SerializeField]
    private MediaPlayerCtrl player;

    /// <summary>
    /// 動画の表示先
    /// </summary>
    [SerializeField]
    private RawImage screen;

    private VideoPlayHelper helper;

    public void Play(string path)
    {
        if (helper == null)
        {
            helper = new VideoPlayHelper(player, screen);
            helper.OnVideoEnd += () => gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
        helper.Play(path);
    }
}
