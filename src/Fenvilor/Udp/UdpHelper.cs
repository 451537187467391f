using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Fenvilor.Udp
{
    /// <summary>
    /// Udp通信クラス
    /// </summary>
    public class UdpHelper : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. When it is null, Instance loads a new copy from
        /// Resources.
        /// </summary>
        private static UdpHelper instance;


        /// <summary>
        /// gear high command
        /// </summary>
        public static readonly byte CmdGearFast = 0x72;

        /// <summary>
        /// gear back command
        /// </summary>
        public static readonly byte CmdGearBack = 0x73;

        /// <summary>
        /// gear slow command
        /// </summary>
        public static readonly byte CmdGearSlow = 0x74;

        /// <summary>
        /// gear stop command
        /// </summary>
        public static readonly byte CmdGearStop = 0x75;

        /// <summary>
        /// transfer start command
        /// </summary>
        public static readonly byte CmdTransferStart = 0x76;

        /// <summary>
        /// transfer stop command
        /// </summary>
        public static readonly byte CmdTransferStop = 0x77;

        /// <summary>
        /// record start command
        /// </summary>
        public static readonly byte CmdRecordStart = 0x79;

        /// <summary>
        /// record stop command
        /// </summary>
        public static readonly byte CmdRecordStop = 0x80;

        /// <summary>
        /// change driving scene command
        /// </summary>
        public static readonly byte CmdChangeDriverCamera = 0x71;

        /// <summary>
        /// change audience scene command
        /// </summary>
        public static readonly byte CmdChangeAudienceCamera = 0x70;

        /// <summary>
        /// transfer jpg command port number
        /// </summary>
        public static readonly int TransferCmdPort = 30863;

        /// <summary>
        /// command port number
        /// </summary>
        public const int DefaultPort = 30864;

        /// <summary>
        /// jpgdata event
        /// </summary>
        public event Action<byte[]> OnRecieved;

        [SerializeField]
        private TextAsset jpgHeader;

        /// <summary>
        /// UdpHelper's singleton instance
        /// </summary>
        public static UdpHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    // The prefab must carry a UdpHelper. Its Awake already sets instance during
                    // Instantiate.
                    var obj = Resources.Load<GameObject>("Prefabs/UdpHelper");
                    obj = Instantiate(obj);
                    instance = obj.GetComponent<UdpHelper>();
                }

                return instance;
            }
        }

        /// <summary>
        /// udp reciever
        /// </summary>
        internal goUdpReceive Reciever
        {
            get
            {
                return reciever;
            }

            set
            {
                reciever = value;
            }
        }

        /// <summary>
        /// udp sender
        /// </summary>
        internal goUdpSend Sender
        {
            get
            {
                return sender;
            }

            set
            {
                sender = value;
            }
        }

        private goUdpReceive reciever;

        private goUdpSend sender;

        private UdpHelperState currentState;

        private Coroutine waitCoroutine;

        private void Awake()
        {
            instance = this;

            // Starts disconnected. Every public call is forwarded to currentState, which decides
            // whether it is allowed.
            currentState = UdpHelperState.CreateDisconnectState(gameObject);
        }

        private void OnDestroy()
        {
            instance = null;
        }

        private void Update()
        {
            // Polled each frame. Only the receiving state delivers frames; the other states do
            // nothing here.
            currentState.Recieve(Recieved);
        }

        /// <summary>
		/// connect to UDP
		/// </summary>
		/// <param name="onSuccess">complete callback</param>
		/// <param name="onError">I/O error callback</param>
		public void Connect(Action onSuccess, Action<Exception> onError) {
            // Once the connection is ready, the driver camera is selected before onSuccess runs.
            // Calling Connect while already connected reports UdpHelperIllegalStateException
            // through onError.
            currentState.Connect(() =>
            {
                SendCmdCameraA();

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }, onError);
        }

        /// <summary>
        /// Start recieve jpgdata!!!
        /// </summary>
        /// <param name="onRecieve">jpgdata callback</param>
        /// <param name="onError">I/O error callback</param>
        public void StartRecieve(Action<byte[]> onRecieve, Action<Exception> onError)
        {
            currentState.StartRecieve(onRecieve, onError);
        }

        /// <summary>
        /// Stop recieve jpgdata
        /// </summary>
        public void StopRecieve(Action onSuccess, Action<Exception> onError)
        {
            currentState.StopRecieve(onSuccess, onError);
        }

        /// <summary>
        /// disconnect from UDP
        /// </summary>
        /// <param name="onSuccess">complete callback</param>
        /// <param name="onError">I/O error callback</param>
        public void Disconnect(Action onSuccess, Action<Exception> onError)
        {
            currentState.Disconnect(onSuccess, onError);
        }

        
        /// <summary>
        /// Udpコマンド送信
        /// </summary>
        /// <param name="cmd">送信コマンド</param>
        /// <param name="port">送信先ポート</param>
        /// <param name="onFinishedSend">送信終了後に呼ばれるコール</param>
        public void SendCmd(byte cmd, int port = DefaultPort, Action onFinishedSend = null)
        {
            // No onError is passed down. Commands sent in the disconnected state are therefore
            // dropped without any report.
            currentState.SendCmd(cmd, port, onFinishedSend);
        }

        /// <summary>
        /// 指定時間待ってからコールを呼ぶ
        /// </summary>
        /// <param name="time">待ち時間（秒）</param>
        public void Wait(float time, Action onFinishedWait)
        {
            // Only one wait is tracked. Starting another overwrites the handle, so CancelWait
            // stops only the latest wait.
            waitCoroutine = StartCoroutine(WaitCoroutine(time, onFinishedWait));
        }

        public void CancelWait()
        {
            if(waitCoroutine != null)
            {
                StopCoroutine(waitCoroutine);
                waitCoroutine = null;
            }
        }

        IEnumerator WaitCoroutine(float time, Action onFinishedWait)
        {
            yield return new WaitForSeconds(time);
            // Cleared before the callback, so a wait started inside the callback keeps its handle.
            waitCoroutine = null;
            onFinishedWait();
        }


        /// <summary>
        /// change camera to driver's camera
        /// </summary>
        public void SendCmdCameraA()
        {
            SendCmd(CmdChangeDriverCamera);
        }

        /// <summary>
        /// change camera to audience's camera
        /// </summary>
        public void SendCmdCameraB()
        {
            SendCmd(CmdChangeAudienceCamera);
        }

        /// <summary>
        /// send Start recieve jpg command
        /// </summary>
        public void SendCmdTransferStart(Action onFinishedSend)
        {
            // Transfer start and stop go to TransferCmdPort; drive commands go to DefaultPort.
            SendCmd(CmdTransferStart, TransferCmdPort, onFinishedSend);
        }

        /// <summary>
        /// send Stop recieve jpg command
        /// </summary>
        public void SendCmdTransferStop(Action onFinishedSend)
        {
            SendCmd(CmdTransferStop, TransferCmdPort, onFinishedSend);
        }

        /// <summary>
        /// send stop command
        /// </summary>
        public void SendCmdStop(Action onFinishedSend)
        {
            SendCmd(CmdGearStop, DefaultPort, onFinishedSend);
        }

        public void SendCmdStopImmediate()
        {
            // Goes straight to the sender, bypassing currentState, and does nothing before
            // Connect. A pending Wait is cancelled first so its callback cannot run after the
            // stop.
            if(sender != null)
            {
                CancelWait();
                sender.SendImmediate(CmdGearStop, DefaultPort);
            }
        }

        internal void ChangeState(UdpHelperState state)
        {
            currentState = state;
        }

        internal void ResetRecieveAction()
        {
            // Drops every subscriber, including any added outside StartRecieve.
            OnRecieved = null;
        }

        private void Recieved(byte[] jpgData)
        {
            // Frames that arrive with no subscriber are discarded.
            if (OnRecieved != null)
            {
                OnRecieved(jpgData);
            }
        }

        
    }

    
}
