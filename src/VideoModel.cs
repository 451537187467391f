/*
 * Lists recorded videos grouped into day folders and handles selecting and deleting them.
 * SearchVideoFolder collects date-named folders that hold videos and hands them to the scroll
 * listener, and SearchVideoFiles then lists one folder's files. HasFiles serves both levels: it
 * rewrites recordFilePath and refills videoNameList for the last folder it checks, and FilesPath
 * builds paths from that, so a folder must be opened before its files are deleted. DeleteBtn must
 * be set before any view method runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fenvilor.Sound;

public class VideoModel {
    public event Action<List<string>, InfiniteScrollManager.ListType, bool> ActionScrollStartListener;

	public event Action<bool> ActionIndicator;

	private string VideoExtension{
		get {
			return ".mp4";
		}
	}

	private DirectoryInfo[] directories;
    private FileInfo[] videoFiles;
	private List<string> folderNameList;
	private List<string> videoNameList;
	private string recordFilePath;

	private List<string> deleteVideoList;

	GameObject deleteBtn;
	Sprite deleteOnSpr;
	Sprite deleteOffSpr;

	VideoDeleteComponent deleteComponent;

	private string folderName;

	private VideoRecordHelper videoRecordHelper;

	public VideoModel()
	{
		folderNameList = new List<string>();
		videoNameList = new List<string>();
		deleteVideoList = new List<string>();

		deleteOnSpr = Resources.Load<Sprite>("btn_delete_on");
		deleteOffSpr =	Resources.Load<Sprite>("btn_delete_off");

		this.videoRecordHelper = new VideoRecordHelper ();
		this.fileDictionary = new Dictionary<string, string>();
	}

	public GameObject DeleteBtn
	{
		set
		{
			deleteBtn = value;
		}
	}

	public void SearchVideoFolder ()
	{

		folderNameList.Clear ();

		// Path.Combine with the relative part walks up four levels from the app data directory
		// into the PRWCAM folder.
		recordFilePath = Application.persistentDataPath;
		recordFilePath = Path.Combine (recordFilePath, "../../../../PRWCAM/");

		try
		{
			DirectoryInfo dir = new DirectoryInfo (recordFilePath);
			directories = dir.GetDirectories ();

			foreach(DirectoryInfo direc in directories)
			{

				if (!CheckDay (direc.Name)) {
					continue;
				}

				Debug.Log ("name:" + direc.Name);

				if (folderNameList.Contains (direc.Name)) {
					continue;
				}

				// HasFiles also reassigns recordFilePath to this day's folder, so the Delete below
				// removes the folder just checked, and only when it holds no files of any kind.
				if (this.HasFiles (direc.Name)) {
					folderNameList.Add (direc.Name);
				} 
				else if (direc.GetFiles().Length == 0)
				{
					Directory.Delete (recordFilePath);
				}
			}
		}
		catch (DirectoryNotFoundException ex) {
			// A missing root only logs, and the view is still refreshed below with the cleared
			// folder list.
			Debug.Log ("Exception:" + ex);
		}
		
		InitVideoFolderView(true);
	}

	public void TestFolderAdd(int foldernum)
	{
	}

    private Dictionary<string, string> fileDictionary;

	private void SearchIOSVideoFolder()
	{
        var dict = IOSRecordManager.Instance.LoadDictionary();
        foreach (var item in dict)
        {
            var key = item.Key.Substring(0, 8);
            if (!CheckDay(key))
            {
                continue;
            }

            if (folderNameList.Contains(key))
            {
                continue;
            }

            if (!this.videoRecordHelper.ExistRecord(item.Value))
            {
                continue;
            }

            folderNameList.Add(key);
        }

        recordFilePath = Application.persistentDataPath;

        try
        {
            DirectoryInfo dir = new DirectoryInfo(recordFilePath);
            videoFiles = dir.GetFiles("*" + VideoExtension);

            foreach (FileInfo file in videoFiles)
            {
                var day = file.Name.Substring(0, 8);
                if (!CheckDay(day))
                {
                    continue;
                }
 
                if (!folderNameList.Contains(day))
                {
                    folderNameList.Add(day);
                }
            }
        }
        catch (DirectoryNotFoundException ex)
        {
            Debug.Log("Exception:" + ex);
        }

        folderNameList.Sort(CompareDay);
    }

    private static int CompareDay(string a, string b)
    {
        return int.Parse(a) - int.Parse(b);
    }

	/// <summary>
	/// ビデオフォルダのView更新
	/// </summary>
	public void InitVideoFolderView(bool resetFolder=false)
	{
		// Hides the delete button while folders are shown and forwards resetFolder unchanged to
		// the listener.
		deleteBtn.SetActive(false);
        if (ActionScrollStartListener != null)
        { 
			ActionScrollStartListener(folderNameList, InfiniteScrollManager.ListType.Folder, resetFolder);
		}
	}

    /// <summary>
    /// 日付ごとのビデオファイル取得
    /// </summary>
    /// <param name="day"></param>
    public void SearchVideoFiles(string day)
    {
		//動画ファイルなかった場合戻る
		if (!HasFiles(day))
		{
			return;
		}
        // folderName is kept for ReloadVideoFiles and the refresh after a delete. The previous
        // selection is cleared because it named files of another day.
        folderName = day;

        deleteVideoList.Clear();

        deleteBtn.SetActive(true);
		this.SetDeleteBtnEnable(false);

        if (ActionScrollStartListener != null)
        {
            // The listener gets the live videoNameList, which later HasFiles calls clear and
            // refill.
            ActionScrollStartListener(videoNameList, InfiniteScrollManager.ListType.Video, false);
        }
            

    }

    /// <summary>
    /// If the current day no longer has videos, HasFiles leaves videoNameList empty,
    /// SearchVideoFiles returns early, and the view goes back to the folder level.
    /// </summary>
    public void ReloadVideoFiles()
    {
        SearchVideoFiles(folderName);
        if (videoNameList.Count == 0)
        {
            SearchVideoFolder();
        }
    }

	public void TestVideoFiles(int num)
	{
	}

	/// <summary>
	/// ビデオファイルあるかどうか
	/// </summary>
	private bool HasFiles(string foldername)
	{

		recordFilePath = Application.persistentDataPath;
		recordFilePath = Path.Combine (recordFilePath, "../../../../PRWCAM/" + foldername + "/");

		videoNameList.Clear ();

		try
		{
			DirectoryInfo dir = new DirectoryInfo (recordFilePath);
			videoFiles = dir.GetFiles ("*" + VideoExtension);

			foreach(FileInfo file in videoFiles)
			{
				Debug.Log ("file name:" + file.Name);
				if (!videoNameList.Contains (file.Name)) {
					videoNameList.Add (file.Name);

				}

			}
		}
		catch (DirectoryNotFoundException ex) {
			Debug.Log ("Exception:" + ex);
		}


		if (videoNameList.Count == 0) {
			return false;
		}

		return true;

	}

	/// <summary>
	/// ビデオファイルのパス取得
	/// </summary>
	public string FilesPath(string name)
	{
		// Relies on recordFilePath still pointing at the day folder from the last HasFiles call.
		return Path.Combine (recordFilePath, name);
	}


	private bool CheckDay(string str)
	{
		if (str == null || str.Length < 8) {
			return false;
		}

		DateTime date;
		// The first eight characters are read as year, month and day: 12345678 becomes 1234/56/78,
		// which TryParse rejects because month 56 does not exist. Characters after the eighth are
		// ignored.
		var day = str.Substring (0, 4) + "/" + str.Substring(4,2) + "/" +str.Substring(6,2);

		if (DateTime.TryParse(day,out date)){
			return true;
		}

		return false;

	}

	/// <summary>
	/// ビデオ削除コンポーネントの登録
	/// </summary>
	public void SetDeleteComponent(VideoDeleteComponent comp)
	{
		deleteComponent = comp;
	}

	/// <summary>
	/// 削除ボタン押した時に呼ばれるコールバック
	/// </summary>
	public void DeleteVideo()
	{

        DialogComponent.ShowVideoDelete("確認", "選択した動画ファイルを削除しますか？",
		delegate()
		{
			// Each selected name is deleted from disk, removed from the list and passed to
			// ScanMediaAlbum with its former path.
			foreach(string name in this.deleteVideoList)
			{
				File.Delete(this.FilesPath(name));
				this.videoNameList.Remove (name);
				this.videoRecordHelper.ScanMediaAlbum(this.FilesPath(name));
			}

			this.deleteVideoList.Clear();

			// An emptied day goes back to the folder list; otherwise the day is read from disk
			// again.
			if (this.videoNameList.Count == 0) {
				this.SearchVideoFolder();
			}
			else
			{
				this.SearchVideoFiles (this.folderName);
			}


		}
		,
		delegate()
		{
		}
	);
        
        
	}

	private void StartDeleteRecord()
	{
		if (this.ActionIndicator != null) {
			this.ActionIndicator (true);
		}

		this.deleteComponent.StartDeleteRecord (this, this.videoRecordHelper, this.deleteVideoList, this.videoNameList);
	}

	public void FinishDeleteRecord(bool success)
	{
		this.deleteComponent.RecordDeleteCallback (success);
	}

	public void EndDeleteRecord(List<string> videoNameList)
	{
		// The list passed in replaces the model's own before the refresh, which then clears and
		// refills it through HasFiles.
		this.videoNameList = videoNameList;

		this.deleteVideoList.Clear();

		if (this.ActionIndicator != null) {
			this.ActionIndicator (false);
		}

		if (this.videoNameList.Count == 0) {
			this.SearchVideoFolder();
		}
		else
		{
			this.SearchVideoFiles (this.folderName);
		}
	}


	/// <summary>
	/// 削除ビデオリスト追加
	/// </summary>
	public void AddDeleteList(string day)
	{
		// Duplicate selections are ignored, and any new selection enables the delete button.
		if (this.deleteVideoList.Contains (day)) {
			return;
		}

		this.deleteVideoList.Add (day);

		this.SetDeleteBtnEnable (true);
	}

	/// <summary>
	/// 削除ビデオリストから削除
	/// </summary>
	public void RemoveDelteList(string day)
	{
		this.deleteVideoList.Remove (day);

		if (this.deleteVideoList.Count == 0) {
			this.SetDeleteBtnEnable (false);
		}
	}

	private void SetDeleteBtnEnable(bool flag)
    {
		// Both the Button's enabled flag and the Image sprite change, so the button looks and acts
		// enabled or disabled together.
		this.deleteBtn.GetComponent<Button> ().enabled = flag;

		if (flag) {
			this.deleteBtn.GetComponent<Image> ().sprite = this.deleteOnSpr;
		}
		else
		{
			this.deleteBtn.GetComponent<Image>().sprite = this.deleteOffSpr;
		}
		
	}

	public List<string> GetDeleteList()
	{
		// Returns the live selection list, not a copy, so changes made by the caller affect what
		// DeleteVideo removes.
		return this.deleteVideoList;
	}

}
