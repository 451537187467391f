/*
 * Drives the video list screen. It wires a VideoModel to the InfiniteScrollManager on the same
 * object and switches between a folder view and the file view of one folder. The model reports
 * lists through StartInfinitScroll and busy state through IndicatorVisible. Item clicks open a
 * folder or play a file, and back returns to the folder view or to the menu scene. Deletion goes
 * through the model, with the camera-roll result reported back as a string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class VideoController : MonoBehaviour
{
    [SerializeField]
    private AudioSource bgm;
    [SerializeField]
    private VideoPlayView videoView;
    [SerializeField]
    private GameObject deleteBtn;
    [SerializeField]
    private GameObject indicatorBackGround;
    [SerializeField]
    private int testFolderNum;

    private VideoModel model;
    private InfiniteScrollManager scrollManager;
    private AudioSource clickSe;
    private bool clicked;

    void Awake()
    {
        // Only the first AudioSource handed over becomes the shared BGM. Later instances destroy
        // their own copy and leave the existing one in place.
        if (!BgmManager.Instance.HaveAudioSource())
        {
            BgmManager.Instance.SetAudioSource(bgm);
            BgmManager.Instance.Play();
        }
        else
        {
            Destroy(bgm);
        }

        // The click sound, scroll manager and delete component are all taken from this GameObject.
        clickSe = GetComponent<AudioSource>();
        clicked = false;

        scrollManager = GetComponent<InfiniteScrollManager>();
    }

    // Use this for initialization
    void Start()
    {
        model = new VideoModel();
        model.SetDeleteComponent(GetComponent<VideoDeleteComponent>());
		model.DeleteBtn = deleteBtn;
        // Listeners are attached before SearchVideoFolder so the first result reaches the scroll
        // view and the indicator.
        model.ActionScrollStartListener += StartInfinitScroll;
        model.ActionIndicator += IndicatorVisible;
        model.SearchVideoFolder();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause) { return; }//アプリをactiveになったときのみチェック

        if (GetComponent<VideoDeleteComponent>().IsRunningDelete) { return; }//削除処理がカメラロールで動いている時はチェックしない

        // On resume the current view is reloaded: the folder list in folder view, otherwise the
        // files of the open folder.
        if (scrollManager.CurrentType == InfiniteScrollManager.ListType.Folder)
        {
            model.SearchVideoFolder();
        }
        else
        {
            model.ReloadVideoFiles();
        }
    }

    private void StartInfinitScroll(List<string> namelist, InfiniteScrollManager.ListType state, bool resetFolder = false)
    {

        // The list type is set before the items are loaded, and scrolling starts last. resetFolder
        // is passed on to StartInfiniteScroll.
        scrollManager.CurrentType = state;

        scrollManager.InitItemControllerLimited(namelist);

        scrollManager.StartInfiniteScroll(resetFolder);
    }

    public List<string> GetDeleteList()
    {
        return model.GetDeleteList();
    }

    public void OnClickBack()
    {
        clickSe.Play();
        if (scrollManager.CurrentType == InfiniteScrollManager.ListType.Folder)
        {
            SceneManager.LoadScene(Scenes.Menu);
        }
        else
        {
            // From the file view, back returns to the folder view instead of leaving the scene.
            model.InitVideoFolderView(false);
        }
    }

    public void OnClickItem(Item item)
    {
        if (scrollManager.CurrentType == InfiniteScrollManager.ListType.Folder)
        {
            // In folder view the item name is a folder to list. In file view it is resolved to a
            // path and played.
            model.SearchVideoFiles(item.GetName());
        }
        else
        {
            videoView.Play(model.FilesPath(item.GetName()));
        }
    }

    public void OnClickDeleteRecord()
    {
        model.DeleteVideo();
    }

    public void OnValueChangeDelete(Item item, bool flag)
    {
        if (flag)
        {
            model.AddDeleteList(item.GetName());
        }
        else
        {
            model.RemoveDelteList(item.GetName());
        }
    }

    public void IndicatorVisible(bool flag)
    {
        indicatorBackGround.SetActive(flag);

        if (flag)
        {
            IndicatorManager.Instance.Start();
        }
        else
        {
            IndicatorManager.Instance.Stop();
        }
    }

    //カメラロールで削除を行ったかどうか、Jsと通信
    //trueなら成功、falseなら処理に失敗
    public void DeleteCamerarollVideo(string success)
    {
        // Only the exact string "true" counts as success; "True" or any other text is treated as
        // failure.
        model.FinishDeleteRecord(success.Equals("true"));
    }
}
