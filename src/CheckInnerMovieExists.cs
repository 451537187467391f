/*
 * Download-flow state that looks for bundled movie files on local storage before any network work.
 * On its first Update it checks each name from MovieList's inner movie name list in the directory
 * one level above the temporary cache path. If any file exists, it hands their full paths to
 * MovieList, ends the download flow and clears the manager's state. Otherwise it moves the manager
 * on to CheckInternetConnect.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 内部ファイル確認
/// </summary>
public class CheckInnerMovieExists : DownLoadState
{
    private DownLoadManager dlmanager;

    /// <summary>
    /// Set on the first Update so the scan and the state change run once, even if Update keeps
    /// being called.
    /// </summary>
    private bool isCheckInner;

    private List<string> listMoviePath;

    public CheckInnerMovieExists(DownLoadManager manager)
    {
        this.dlmanager = manager;
        this.listMoviePath = new List<string>();

        isCheckInner = false;
    }

    public void Update()
    {
        CheckInnerMovie();
    }
	 
    public void ChangeState(DownLoadState next)
    {
        this.dlmanager.DLStateChange(next);
    }

    public void PullFromManager(bool pauseStatus)
    {
        
    }

    private void CheckInnerMovie()
    {
        if (isCheckInner)
        {
            return;
        }
        isCheckInner = true;

        var innerMovieNameList = MovieList.Instance.GetInnerMovieNameList();
        var innerFilesPath = Application.temporaryCachePath + "/../";

        foreach (var mName in innerMovieNameList)
        {
            var path = innerFilesPath + mName;
            if (File.Exists(path))
            {
                Debug.Log("内部にファイルがあった" + path);
                this.listMoviePath.Add(path);
            }
        }

        if (this.listMoviePath.Count == 0)
        {
            Debug.Log("内部にファイルはなかった");
            this.ChangeState(new CheckInternetConnect(this.dlmanager));
			return;
        }

        Debug.Log("内部にファイル発見");

        MovieList.Instance.SetMovieList(this.listMoviePath);
        this.dlmanager.DownLoadFlowFinish();
        
        this.ChangeState(null);

    }

}
