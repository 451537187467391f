/// <summary>
/// ダウンロードフローの状態。DownLoadManagerが毎フレームUpdateを呼び、アプリの一時停止・復帰をPullFromManagerで渡す
/// </summary>
public interface DownLoadState
{
    void Update();

    void ChangeState(DownLoadState next);

    /// <summary>
    /// pauseStatus: true when the app goes to the background, false when it comes back.
    /// </summary>
    void PullFromManager(bool pauseStatus);
}
