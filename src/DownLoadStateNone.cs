/// <summary>
/// ダウンロード終了してロード画面閉じるのを待つ
/// </summary>
public class DownLoadStateNone : DownLoadState
{
    /// <summary>
    /// Idle state: every member is empty, so the manager can hold it and nothing happens.
    /// </summary>
    public DownLoadStateNone()
    {
        
    }
    
    public void Update()
    {
    }
    
    public void ChangeState(DownLoadState next)
    {
    }

    public void PullFromManager(bool pauseStatus)
    {
    }

}
