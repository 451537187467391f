using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// 夢の扉の動画ダウンロードの流れを状態(DownLoadState)で進める。
/// 状態のUpdateを毎フレーム呼び、アプリの一時停止・復帰を状態に渡す
/// </summary>
public class DownLoadManager : MonoBehaviour
{
    private const string DefaultMovieUrl = "http://www.toyvendor.example/products/set/movie/";
    private const string MovieListFile = "list.txt";
    private const string DialogPath = "Prefabs/TemplatePopupCanvas";
    private const int TimeoutMs = 5000;

    /// <summary>
    /// Raised by DownLoadFlowFinish, at the earliest in the frame after DownloadStart.
    /// </summary>
    public event Action ActionDLFlowFinish;

    private DownLoadState state = new DownLoadStateNone();

    private GameObject dialog;

    private Coroutine checkServer;

    // ダウンロードスレッドが保存し終えた動画名(メインスレッドで記録する)
    private readonly Queue<string> downloadedNames = new Queue<string>();

    private volatile bool isStopDownload;

    /// <summary>
    /// Starts from the internet check, with InternetConnect's earlier result cleared.
    /// </summary>
    public void DownloadStart()
    {
        InternetConnect.Instance.Init();
        DLStateChange(new CheckInternet(this));
    }

    /// <summary>
    /// null ends the flow.
    /// </summary>
    public void DLStateChange(DownLoadState next)
    {
        state = next ?? new DownLoadStateNone();
    }

    void Update()
    {
        state.Update();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        state.PullFromManager(pauseStatus);
    }

    public void DownLoadFlowFinish()
    {
        if (ActionDLFlowFinish != null)
        {
            ActionDLFlowFinish();
        }
    }

    /// <summary>
    /// Lists the server's movies and downloads those not yet recorded next to the inner movies;
    /// then the movies on the phone become the MovieList and the flow finishes. A failure keeps
    /// what is on the phone.
    /// </summary>
    public void CheckServerNewMovie()
    {
        isStopDownload = false;
        checkServer = StartCoroutine(CheckServer());
    }

    /// <summary>
    /// Stops after the file being fetched; the flow finishes with what is on the phone.
    /// </summary>
    public void StopCheckServerNewMovie()
    {
        if (checkServer == null)
        {
            return;
        }
        StopCoroutine(checkServer);
        checkServer = null;
        isStopDownload = true;
        FinishWithInnerMovies();
    }

    public DialogComponent CreateDialog()
    {
        dialog = (GameObject)Instantiate(Resources.Load(DialogPath));
        return dialog.GetComponent<DialogComponent>();
    }

    public void RemoveDialog()
    {
        Destroy(dialog);
        dialog = null;
    }

    private IEnumerator CheckServer()
    {
        string baseUrl = Environment.GetEnvironmentVariable("FENVILOR_MOVIE_URL") ?? DefaultMovieUrl;
        string moviePath = Application.temporaryCachePath + "/../";
        List<string> recorded = PlayerData.Instance.MovieNameList();

        Thread thread = new Thread(() => DownloadNewMovies(baseUrl, moviePath, recorded));
        thread.IsBackground = true;
        thread.Start();

        while (thread.IsAlive)
        {
            RecordDownloaded();
            yield return null;
        }
        checkServer = null;
        FinishWithInnerMovies();
    }

    /// <summary>
    /// Runs off the main thread: only files and the queue, no PlayerPrefs.
    /// </summary>
    private void DownloadNewMovies(string baseUrl, string moviePath, List<string> recorded)
    {
        try
        {
            string list;
            using (WebResponse response = Get(baseUrl + MovieListFile))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                list = reader.ReadToEnd();
            }

            foreach (string line in list.Split('\n'))
            {
                string name = line.Trim();
                if (isStopDownload)
                {
                    return;
                }
                if (name.Length == 0 || recorded.Contains(name))
                {
                    continue;
                }

                Debug.Log("動画ダウンロード " + name);
                using (WebResponse response = Get(baseUrl + name))
                using (Stream body = response.GetResponseStream())
                using (FileStream file = File.Create(moviePath + name))
                {
                    body.CopyTo(file);
                }
                lock (downloadedNames)
                {
                    downloadedNames.Enqueue(name);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("動画ダウンロード失敗 " + e.Message);
        }
    }

    private static WebResponse Get(string url)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Timeout = TimeoutMs;
        request.ReadWriteTimeout = TimeoutMs;
        return request.GetResponse();
    }

    private void RecordDownloaded()
    {
        bool isRecorded = false;
        lock (downloadedNames)
        {
            while (downloadedNames.Count > 0)
            {
                PlayerData.Instance.SetMovieFileName(downloadedNames.Dequeue());
                isRecorded = true;
            }
        }
        if (isRecorded)
        {
            PlayerData.Instance.Save();
        }
    }

    /// <summary>
    /// The recorded movies found on the phone become the MovieList, and the flow ends.
    /// </summary>
    private void FinishWithInnerMovies()
    {
        RecordDownloaded();

        List<string> paths = new List<string>();
        foreach (string name in MovieList.Instance.GetInnerMovieNameList())
        {
            string path = Application.temporaryCachePath + "/../" + name;
            if (File.Exists(path))
            {
                paths.Add(path);
            }
        }
        MovieList.Instance.SetMovieList(paths);

        DownLoadFlowFinish();
        DLStateChange(null);
    }
}
