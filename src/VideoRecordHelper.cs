/*
 * Records camera frames into a dated video file through a Java recorder object, and sends UDP
 * commands when recording starts and stops. InitRecord creates the day folder, names the file from
 * the current time and opens the recorder. WriteRecord then forwards each frame while recording,
 * and CloseRecord closes the recorder with a progress dialog shown. When the close succeeds,
 * ScanMedia deletes the .avi and asks the Android media scanner to index the .mp4 of the same name
 * so it appears in the gallery.
 */
using System;
using System.IO;
using Fenvilor;
using Fenvilor.Udp;
using UnityEngine;

public class VideoRecordHelper {
    /// <summary>
    /// Start and stop commands both go to the default UDP port.
    /// </summary>
    private const int writePort = UdpHelper.DefaultPort;
    private AndroidJavaObject recorder;
    private bool isRecording;

    private string fileName;
    private string recordFilePath;

    public VideoRecordHelper() {
        recorder = new AndroidJavaObject("jp.co.evnetec.videorecorder.VideoRecorder");
        isRecording = false;
    }

    /// <summary>
    /// 録画中かどうか
    /// </summary>
    public bool IsRecording {
        get { return isRecording; }
    }

    public void Destroy() {
        if (isRecording) {
            CloseRecord();
        }
    }

    /// <summary>
    /// 録画を開始する
    /// </summary>
    /// <returns>録画開始処理に成功したらtrue</returns>
    public bool InitRecord() {
        // A second InitRecord while recording returns false and leaves the current file alone.
        if (isRecording) {
            return false;
        }

        // 録画ファイルのパスを保持する
        recordFilePath = Path.Combine(Application.persistentDataPath, "../../../../PRWCAM/" + DateTime.Now.ToString("yyyyMMdd") + "/");
        CreateDir();

        //ファイル名を「年(yyyyy)月(mm)日(dd)時(HH)分(mm)秒(ss)」にする
        fileName = DateTime.Now.ToString("yyyyMMddHHmmss");
        //録画の開始
        var ret = false;

        //パスを入力
        recordFilePath = Path.Combine(recordFilePath, fileName);
        // The recorder writes an .avi, and ScanMedia later looks for an .mp4 with the same base
        // name.
        recordFilePath += ".avi";

        try {
            // The recorder is opened with the path and 15. A Java exception is logged and leaves
            // ret false, so isRecording stays false and no start command is sent.
            ret = recorder.Call<bool>("initRecoder", recordFilePath, 15);
        } catch (AndroidJavaException e) {
            Debug.Log("initRecoderで例外：" + e);
        }

        if (ret) {
            isRecording = true;
            // 録画開始命令送信
            UdpHelper.Instance.SendCmd(UdpHelper.CmdRecordStart, writePort);
        }

        return ret;
    }

    /// <summary>
    /// 録画ファイルの書き込み
    /// (録画中だった場合はAndroidにデータを送る)
    /// </summary>
    /// <param name="data">カメラの画像データ</param>
    public void WriteRecord(byte[] data) {
        // Frames that arrive when not recording are dropped without notice.
        if (!isRecording) {
            return;
        }

        recorder.Call("recordData", data, data.Length);
    }

    /// <summary>
    /// 録画を停止する
    /// 停止中だった場合は何もしない
    /// </summary>
    /// <returns>停止処理に成功したらtrue</returns>
    public bool CloseRecord() {
        // When not recording, the call returns true and does nothing, so Destroy and repeated
        // stops need no extra checks.
        if (!isRecording) {
            return true;
        }

        var ret = false;
        // Cleared before closing, so WriteRecord stops forwarding frames even if the close fails.
        isRecording = false;

        // Needs a scene object named RecordConvertDialog that carries this component. The dialog
        // stays visible until one of the two Java callbacks hides it.
        RecordConverDialogView dialog = GameObject.Find("RecordConvertDialog").GetComponent<RecordConverDialogView>();
        dialog.SetVisible(true);
        
        try {
            // The first callback runs after a successful close and registers the file with the
            // media scanner; the second logs the recorder's error message. Both hide the dialog.
            ret = recorder.Call<bool>("closeRecoder", new AndroidJavaRunnable(() => {
                ScanMedia();

                // ダイアログを閉じる
                dialog.SetVisible(false);
            }), new AndroidJavaRunnable(() => {
                Debug.LogFormat("error:{0}", recorder.Call<string>("getErrorMessage"));

                // ダイアログを閉じる
                dialog.SetVisible(false);
            }));
        } catch (AndroidJavaException e) {
            Debug.Log("closeRecoderで例外：" + e);
        }

        // 録画停止命令送信
        UdpHelper.Instance.SendCmd(UdpHelper.CmdRecordStop, writePort);

        // ret is false when closeRecoder threw. The stop command above is sent in every case.
        return ret;
    }

    /// <summary>
    /// Sends the start command again, but only while recording.
    /// </summary>
    public void SendRecordStart() {
        if (!isRecording) {
            return;
        }

        // 録画開始命令送信
        UdpHelper.Instance.SendCmd(UdpHelper.CmdRecordStart, writePort);
    }

    public void SendRecordStop() {
        if (isRecording) {
            return;
        }

        // 録画停止命令送信
        UdpHelper.Instance.SendCmd(UdpHelper.CmdRecordStop, writePort);
    }

    /// <summary>
    /// 録画ファイルをAndroidメディアスキャンを呼び出してアルバムに表示させる
    /// </summary>
    private void ScanMedia() {
        // Outside Android the method returns before touching any file.
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                using (AndroidJavaObject jcontext = jo.Call<AndroidJavaObject>("getApplicationContext")) {
                    using (AndroidJavaClass jc2 = new AndroidJavaClass("android.media.MediaScannerConnection")) {

                        //録画されたメディアを検索してアルバム登録する

                        //パスをAVIからMP4に変換
                        var path = recordFilePath.Replace(".avi", ".mp4");

                        //録画は.avi(変換前)を削除しておく
                        if (File.Exists(recordFilePath)) {
                            // The .avi is deleted only if it exists. The .mp4 path is scanned
                            // whether or not that file exists; its existence is only logged.
                            File.Delete(recordFilePath);
                        }

                        Debug.Log("Exists = " + File.Exists(path));
                        Debug.Log("record File Path : " + recordFilePath);
                        Debug.Log("search path : " + path);

                        // The path is passed as a one-element string array, with null MIME types
                        // and no completion callback.
                        jc2.CallStatic("scanFile", jcontext, new[] { path }, null, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 写真をAndroidメディアスキャンを呼び出してアルバムに表示させる
    /// </summary>
    public void ScanMediaAlbum(string filepath) {
        // Runs the same media scan for any given file path, with no renaming or deleting.
        if (Application.platform != RuntimePlatform.Android) {
            return;
        }

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                using (AndroidJavaObject jcontext = jo.Call<AndroidJavaObject>("getApplicationContext")) {
                    using (AndroidJavaClass jc2 = new AndroidJavaClass("android.media.MediaScannerConnection")) {
                        jc2.CallStatic("scanFile", jcontext, new[] { filepath }, null, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 録画ファイルの保存場所の初期化
    /// </summary>
    private void CreateDir() {
        // Creates the whole folder chain when it is missing and leaves an existing folder alone.
        if (!Directory.Exists(recordFilePath)) {
            Directory.CreateDirectory(recordFilePath);
        }
    }

    public void DeleteRecord(string recordFilePath) {

    }

    public bool ExistRecord(string recordFilePath) {
        return false;
    }


    /// <summary>
    /// Copies the data into a direct Java ByteBuffer and flips it, so reading starts at zero and
    /// Remaining equals data.Length until the buffer is read.
    /// </summary>
    private class ByteBuffer {
        AndroidJavaObject byteBuffer;
        public ByteBuffer(byte[] data) {
            AndroidJavaClass jc = new AndroidJavaClass("java.nio.ByteBuffer");
            byteBuffer = jc.CallStatic<AndroidJavaObject>("allocateDirect", data.Length);
            byteBuffer.Call<AndroidJavaObject>("put", data);
            byteBuffer.Call<AndroidJavaObject>("flip");
        }

        public int Remaining {
            get {
                return byteBuffer.Call<int>("remaining");
            }
        }

        public AndroidJavaObject AndroidBuffer {
            get {
                return byteBuffer;
            }
        }
    }
}
