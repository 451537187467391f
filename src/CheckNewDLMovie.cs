/*
 * Download-flow state that starts the manager's server check for new movies once, and stops that
 * check if the app is paused while it runs. Its ChangeState ignores its argument, so this class
 * never switches state itself.
 */
using UnityEngine;

/// <summary>
/// 新規ダウンロード動画有無確認
/// </summary>
public class CheckNewDLMovie : DownLoadState
{
    private bool isCheckServer;

    private DownLoadManager dlmanager;

    public CheckNewDLMovie(DownLoadManager manager)
    {
        this.dlmanager = manager;
    }
    
    public void Update()
    {
        CheckServer();
    }
    
    public void ChangeState(DownLoadState next)
    {
    }

    public void PullFromManager(bool pauseStatus )
    {
        if (isCheckServer)
        {
            if (pauseStatus)
            {
                this.dlmanager.StopCheckServerNewMovie();
            }
        }
        
    }

    private void CheckServer()
    {
        if (isCheckServer)
        {
            return;
        }

        isCheckServer = true;

        this.dlmanager.CheckServerNewMovie();

    }

}
