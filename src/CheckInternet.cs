/*
 * Download-flow state that polls the shared InternetConnect check and picks the next state from
 * the result. Connected goes to CheckNewDLMovie, and still checking waits for a later Update. Any
 * other result goes to the connect dialog when the AppOption scene is active, or to the local
 * movie scan otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ネット接続確認
/// </summary>
public class CheckInternet : DownLoadState
{
    private bool isConnect;

    private DownLoadManager dlmanager;

    public CheckInternet(DownLoadManager manager)
    {
        this.dlmanager = manager;
    }
    
    public void Update()
    {
        this.CheckInternetConnect();
    }
    
    public void ChangeState(DownLoadState next)
    {
        this.dlmanager.DLStateChange(next);
    }

    public void PullFromManager(bool pauseStatus)
    {

    }

    private void CheckInternetConnect()
    {
		InternetConnect.ConnectCheckState connectCheckFlag = InternetConnect.Instance.IsInternetConnect();
		if (connectCheckFlag == InternetConnect.ConnectCheckState.CONNECTING)
		{
			this.ChangeState(new CheckNewDLMovie(this.dlmanager));
			return;
		}
		else if (connectCheckFlag == InternetConnect.ConnectCheckState.CHECKING)
		{
			// Returning keeps this state current, so the next Update asks again.
			return;
		}

        if (SceneManager.GetActiveScene().name.Equals(Scenes.AppOption))
        {
            
            this.ChangeState(new CheckInternetConnect(this.dlmanager));
        }
        else
        {
            this.ChangeState(new CheckInnerMovieExists(this.dlmanager));
        }
		
    }

}
