// Stand-in for the video recorder plugin (the Java class VideoRecorder):
// initRecoder opens the file, recordData appends each JPEG frame as it came, closeRecoder writes
// the .mp4 beside it (the same frames, no real encoding) a moment later, off the main thread, then
// runs the success runnable (or the error one) on the main thread.
using System;
using System.IO;
using System.Threading;

namespace UnityEngine.AndroidStandIns
{
    [JavaClass("VideoRecorder")]
    public class VideoRecorder
    {
        const int ConvertMilliseconds = 500;

        FileStream m_File;
        string m_Path;
        string m_Error = "";

        public bool initRecoder(string path, int fps)
        {
            try
            {
                m_File = new FileStream(path, FileMode.Create);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                return false;
            }
            m_Path = path;
            Engine.Print("android: recorder opened " + path + " (" + fps + " fps)");
            return true;
        }

        public void recordData(byte[] data, int length)
        {
            if (m_File != null) m_File.Write(data, 0, length);
        }

        public bool closeRecoder(AndroidJavaRunnable onSuccess, AndroidJavaRunnable onError)
        {
            if (m_File == null)
            {
                m_Error = "not recording";
                return false;
            }
            m_File.Close();
            m_File = null;
            string avi = m_Path;
            var convert = new Thread(() =>
            {
                Thread.Sleep(ConvertMilliseconds);
                try
                {
                    File.Copy(avi, Path.ChangeExtension(avi, ".mp4"), true);
                }
                catch (Exception e)
                {
                    m_Error = e.Message;
                    Engine.Post(() => onError());
                    return;
                }
                Engine.Post(() => onSuccess());
            });
            convert.IsBackground = true;
            convert.Start();
            return true;
        }

        public string getErrorMessage() { return m_Error; }
    }
}
