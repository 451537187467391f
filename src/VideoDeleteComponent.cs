using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カメラロールの動画削除: hands the ticked files to the recorder side, waits for its answer
/// (VideoController.DeleteCamerarollVideo) and gives the model the files left.
/// </summary>
public class VideoDeleteComponent : MonoBehaviour
{
    private VideoModel model;
    private List<string> deleteList;
    private List<string> videoList;

    /// <summary>
    /// 削除の結果待ちかどうか
    /// </summary>
    public bool IsRunningDelete { get; private set; }

    public void StartDeleteRecord(VideoModel model, VideoRecordHelper helper, List<string> delete, List<string> videos)
    {
        this.model = model;
        deleteList = new List<string>(delete);
        videoList = new List<string>(videos);
        IsRunningDelete = true;

        foreach (string name in deleteList)
        {
            helper.DeleteRecord(model.FilesPath(name));
        }
    }

    /// <summary>
    /// 削除結果。成功なら削除した動画を一覧から外す
    /// </summary>
    public void RecordDeleteCallback(bool success)
    {
        IsRunningDelete = false;

        if (success)
        {
            videoList.RemoveAll(deleteList.Contains);
        }

        model.EndDeleteRecord(videoList);
    }
}
