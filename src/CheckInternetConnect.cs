/*
 * Download-flow state that asks the user whether to connect so movies can be downloaded. The first
 * Update builds the dialog through the manager and subscribes OnClickSelectButton. Choosing yes
 * opens the device settings; on resume, PullFromManager re-checks the connection and either
 * advances to CheckNewDLMovie or ends the flow with a null state. Choosing no ends the flow at
 * once.
 */
using Fenvilor.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// インターネット接続確認(ネット接続購読したがオフラインの場合)
/// </summary>
public class CheckInternetConnect : DownLoadState
{
    private DownLoadManager dlmanager;

    private bool isDispDialog;

    private bool isConnectOpen;

	private DialogComponent dialogComponent;

    public CheckInternetConnect(DownLoadManager manager)
    {
        this.dlmanager = manager;
    }
    
    public void Update()
    {
        InterNetConnectDialog();
    }
    
    public void ChangeState(DownLoadState next)
    {
        this.dlmanager.DLStateChange(next);
    }

    public void PullFromManager(bool pauseStatus)
    {
        //ネットワーク設定から戻った時
        if (!pauseStatus)
        {
            CheckConnectInternet();
        }
    }

    private void InterNetConnectDialog()
    {
        if (isDispDialog)
        {
            return;
        }
        // Set before the dialog is built so later Updates do not create a second dialog.
        isDispDialog = true;

        //ダイアログ呼び出し
        this.dialogComponent = this.dlmanager.CreateDialog();
		this.dialogComponent.SetDialogTitleText ("動画ダウンロード確認");
        this.dialogComponent.SetDialogText("夢の扉の動画をダウンロードするためにインターネットに接続しますか？");

        this.dialogComponent.ActionDialogClickButtonListener += OnClickSelectButton;
		this.dlmanager.DownLoadFlowFinish ();


    }

    private void OnClickSelectButton(bool flag)
    {
        this.dlmanager.RemoveDialog();

        if (flag)
        {
            OpenNetworkOperator();
        }
        else
        {
			this.dlmanager.DownLoadFlowFinish ();

			this.ChangeState(null);
        }
    }
    
    private void OpenNetworkOperator()
    {
        // Recorded so resume checks run only after the user chose to open settings; a pause and
        // resume without that choice is ignored by CheckConnectInternet.
        isConnectOpen = true;

        OpenSettingAppHelper.Open();
    }
    
    private void CheckConnectInternet()
    {
        if (!isConnectOpen)
        {
            return;
        }
		
		InternetConnect.ConnectCheckState connectCheckFlag = InternetConnect.Instance.IsInternetConnect();
		if (connectCheckFlag == InternetConnect.ConnectCheckState.NOTCONNECT)
		{
			//ロード画面閉じ
			this.dlmanager.DownLoadFlowFinish ();
			this.ChangeState(null);
			return;

		}
		else if (connectCheckFlag == InternetConnect.ConnectCheckState.CHECKING)
		{
			// A check still in progress just returns, and nothing here repeats it until the next
			// resume reaches PullFromManager with false.
			return;
		}

		this.ChangeState(new CheckNewDLMovie(this.dlmanager));
	}

}
