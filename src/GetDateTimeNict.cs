using System;
using System.Collections;
using System.Threading;
using UnityEngine;

/// <summary>
/// DateTimeNist.Now(最大5秒待つ)を別スレッドで実行し、結果をメインスレッドで返す
/// </summary>
public class GetDateTimeNict : MonoBehaviour
{
    private static GetDateTimeNict instance;

    /// <summary>
    /// Made on first use, on its own object that outlives scene loads.
    /// </summary>
    public static GetDateTimeNict Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("GetDateTimeNict");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<GetDateTimeNict>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The callback runs on the main thread with the server's time, or DateTime.MinValue on failure.
    /// </summary>
    public void CheckInternetConnect(Action<DateTime> callback)
    {
        StartCoroutine(GetDateTime(callback));
    }

    private IEnumerator GetDateTime(Action<DateTime> callback)
    {
        DateTime date = DateTime.MinValue;
        Thread thread = new Thread(() =>
        {
            try
            {
                date = DateTimeNist.Now;
            }
            catch (Exception e)
            {
                Debug.Log("現在時刻取得失敗 " + e.Message);
            }
        });
        thread.IsBackground = true;
        thread.Start();

        // 取得完了まで毎フレーム待つ
        while (thread.IsAlive)
        {
            yield return null;
        }
        callback(date);
    }
}
