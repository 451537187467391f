using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Fenvilor.Udp;
using UnityEngine;

namespace Fenvilor.WiFi
{
    /// <summary>
    /// 車両本体とのWiFi接続確認とSSID変更。
    /// 車両へSSIDコマンド(0x78)をUDPで送り、3秒以内の応答([0x42, 0x78, SSID])を毎フレーム待つ
    /// </summary>
    public class WiFiManager : MonoBehaviour
    {
        public enum WiFiStatus
        {
            /// <summary>The phone is on no WiFi network.</summary>
            NotConnected,
            /// <summary>On a WiFi network, but the train did not answer.</summary>
            ConnectedInternet,
            /// <summary>The train answered with the saved SSID.</summary>
            ConnectedDevice,
            /// <summary>The train answered with another SSID.</summary>
            NeedChangeSSID,
            /// <summary>The check was cut short by another one or by the app's pause.</summary>
            ConnectInterruption,
        }

        public enum ErrorCode
        {
            SSIDEmpty,
            SSIDLengthOver,
            SSIDNotUsageCharacter,
            SSIDNotChanged,
            TimeOut,
        }

        private const string SavedSSIDKey = "SavedSSID";
        private const byte CmdSSID = 0x78;
        private const int SSIDMaxBytes = 32;
        private const float TimeOutSec = 3f;

        private static WiFiManager instance;

        /// <summary>
        /// The train's SSID as it last answered.
        /// </summary>
        private string trainSSID;

        private UdpClient client;

        private Coroutine request;

        /// <summary>
        /// Tells a running check that it was cut short; null while a change or nothing runs.
        /// </summary>
        private Action interrupt;

        /// <summary>
        /// Made on first use, on its own object that outlives scene loads.
        /// </summary>
        public static WiFiManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject obj = new GameObject("WiFiManager");
                    DontDestroyOnLoad(obj);
                    instance = obj.AddComponent<WiFiManager>();
                }
                return instance;
            }
        }

        public string SavedSSID
        {
            get
            {
                return PlayerPrefs.GetString(SavedSSIDKey, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(SavedSSIDKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// data holds the train's SSID when it answered, null otherwise. A check already running is
        /// cut short.
        /// </summary>
        public void CheckWiFiConnect(Action<WiFiStatus, WiFiData> callback)
        {
            Cancel();
            if (PhoneSSID() == null)
            {
                callback(WiFiStatus.NotConnected, null);
                return;
            }
            interrupt = () => callback(WiFiStatus.ConnectInterruption, null);
            request = StartCoroutine(Request(new byte[0], ssid =>
            {
                if (ssid == null)
                {
                    callback(WiFiStatus.ConnectedInternet, null);
                    return;
                }
                trainSSID = ssid;
                callback(ssid == SavedSSID ? WiFiStatus.ConnectedDevice : WiFiStatus.NeedChangeSSID, new WiFiData { ssid = ssid });
            }));
        }

        /// <summary>
        /// Checks the name, then renames the train; success also saves the name as SavedSSID.
        /// </summary>
        public void ChangeSSID(WiFiData data, Action onSuccess, Action<ErrorCode> onError)
        {
            string ssid = data.ssid;
            if (string.IsNullOrEmpty(ssid))
            {
                onError(ErrorCode.SSIDEmpty);
                return;
            }
            if (Encoding.UTF8.GetByteCount(ssid) > SSIDMaxBytes)
            {
                onError(ErrorCode.SSIDLengthOver);
                return;
            }
            if (!Regex.IsMatch(ssid, "^[A-Za-z0-9_-]+$"))
            {
                onError(ErrorCode.SSIDNotUsageCharacter);
                return;
            }
            if (ssid == trainSSID)
            {
                onError(ErrorCode.SSIDNotChanged);
                return;
            }
            Cancel();
            request = StartCoroutine(Request(Encoding.UTF8.GetBytes(ssid), answer =>
            {
                if (answer == null)
                {
                    onError(ErrorCode.TimeOut);
                    return;
                }
                trainSSID = answer;
                SavedSSID = ssid;
                onSuccess();
            }));
        }

        public string GetErrorMessage(ErrorCode code)
        {
            switch (code)
            {
                case ErrorCode.SSIDEmpty:
                    return "SSIDを入力してください。";
                case ErrorCode.SSIDLengthOver:
                    return "SSIDは半角32文字以内で入力してください。";
                case ErrorCode.SSIDNotUsageCharacter:
                    return "SSIDに使えるのは半角英数字と「-」「_」だけです。";
                case ErrorCode.SSIDNotChanged:
                    return "現在のSSIDと同じです。別のSSIDを入力してください。";
                default:
                    return "車両本体から応答がありませんでした。";
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && interrupt != null)
            {
                Cancel();
            }
        }

        void OnDestroy()
        {
            Close();
        }

        /// <summary>
        /// The name the phone's WiFi is on, null when it is on none.
        /// </summary>
        private static string PhoneSSID()
        {
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject wifi = activity.Call<AndroidJavaObject>("getSystemService", "wifi"))
            using (AndroidJavaObject info = wifi.Call<AndroidJavaObject>("getConnectionInfo"))
            {
                string ssid = info.Call<string>("getSSID");
                if (string.IsNullOrEmpty(ssid) || ssid == "<unknown ssid>")
                {
                    return null;
                }
                return ssid.Trim('"');
            }
        }

        /// <summary>
        /// Sends the SSID command with the name bytes (none: a query) from an ephemeral port and
        /// hands over the train's answer, or null after TimeOutSec.
        /// </summary>
        private IEnumerator Request(byte[] name, Action<string> onAnswer)
        {
            string host = Environment.GetEnvironmentVariable("FENVILOR_TRAIN_HOST") ?? "192.168.123.1";
            byte[] packet = new byte[2 + name.Length];
            packet[0] = 0x42;
            packet[1] = CmdSSID;
            name.CopyTo(packet, 2);
            client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse(host), UdpHelper.DefaultPort));

            string answer = null;
            float limit = Time.time + TimeOutSec;
            while (answer == null && Time.time < limit)
            {
                yield return null;
                answer = Receive();
            }
            Close();
            request = null;
            interrupt = null;
            onAnswer(answer);
        }

        private string Receive()
        {
            try
            {
                while (client.Available > 0)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = client.Receive(ref from);
                    if (data.Length >= 2 && data[0] == 0x42 && data[1] == CmdSSID)
                    {
                        return Encoding.UTF8.GetString(data, 2, data.Length - 2);
                    }
                }
            }
            catch (SocketException)
            {
                // An ICMP "port unreachable" from a train that is off: keep waiting till the time-out.
            }
            return null;
        }

        /// <summary>
        /// Stops what runs; a check is told it was cut short.
        /// </summary>
        private void Cancel()
        {
            if (request != null)
            {
                StopCoroutine(request);
                request = null;
            }
            Close();
            Action cutShort = interrupt;
            interrupt = null;
            if (cutShort != null)
            {
                cutShort();
            }
        }

        private void Close()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }
    }
}
