/*
 * Sends one-byte commands to a device over UDP as two-byte packets. Send and SendImmediate queue
 * CommandInfo entries; SendCmd sends the oldest one once and runs its callback, while
 * StartMasconSend instead runs SendCmdCoroutine to repeat the packet ten times when mascon mode is
 * on and the command is CUSTOMER2 to CUSTOMER5. A background-thread path (ThreadStart, SendThread,
 * ThreadRestart) shares the queue, send state and callback through lockObj and the AtomicBool run
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Go udp send.
/// 本体にuDPで通信する
/// </summary>
public class goUdpSend : Framework.goBehaviourBase
{
    /// <summary>
    /// Set to Sending when a command is dequeued and to FinishedSend after the send attempt,
    /// whether or not that attempt failed.
    /// </summary>
    public enum SendState
    {
        None,
        Sending,
        FinishedSend,
    }

    public class CommandInfo
    {
        public CommandInfo(byte command, int port, Action callback)
        {
            Command = command;
            Port = port;
            Callback = callback;
        }

        public CommandInfo(byte command, int port) : this(command, port, null)
        {
        }

        public byte Command { get; set; }
        public Action Callback { get; set; }
        public int Port { get; set; }

        public override string ToString()
        {
            // For example, command 0x72 to port 5000 formats as "[CommandInfo: Command=72,
            // Port=5000]", with the byte as two uppercase hex digits.
            return string.Format("[CommandInfo: Command={0:X2}, Port={1}]", Command, Port);
        }
    }

    public const byte SNXAPP_OP_PLAY = 0x01;
    public const byte SNXAPP_OP_STOP = 0x02;
    public const byte SNXAPP_CMD_CUSTOMER0 = 0x70;
    public const byte SNXAPP_CMD_CUSTOMER1 = 0x71;
    public const byte SNXAPP_CMD_CUSTOMER2 = 0x72;
    public const byte SNXAPP_CMD_CUSTOMER3 = 0x73;
    public const byte SNXAPP_CMD_CUSTOMER4 = 0x74;
    public const byte SNXAPP_CMD_CUSTOMER5 = 0x75;

    /// <summary>
    /// Read again for every packet, so the environment variable, when set, takes the place of the
    /// fixed fallback.
    /// </summary>
    private static string Host { get { return Environment.GetEnvironmentVariable("FENVILOR_TRAIN_HOST") ?? "192.168.123.1"; } }
    /// <summary>
    /// Every client binds this same local port, so packets always leave from one source port and
    /// only one client can hold it at a time.
    /// </summary>
    private const int LocalPort = 30863;
    Thread thread;
    /// <summary>
    /// Awake creates this, so it must run before any Send call.
    /// </summary>
    Queue<CommandInfo> commands;

    /// <summary>
    /// Seconds after SendThread starts at which the thread ends, once the current command's burst
    /// is done.
    /// </summary>
    private readonly float SendUpdLimitTime = 1.0f;    // 送信コマンドを繰り返し送るの終了時間
    private object lockObj = new object();
    AtomicBool threadRunning = new AtomicBool();
    bool needCheck;
    Action onFinishedSend;

    bool inited = false;
    public bool IsInit
    {
        get { return inited; }
    }

    float commandTimer = 0f;
    SendState sendState = SendState.None;

    public virtual void Awake()
    {
        commands = new Queue<CommandInfo>();
    }

    void Start()
    {
        inited = true;
    }

    void Update()
    {
        SendState send;
        Action act;
        lock (lockObj)
        {
            send = sendState;
            act = onFinishedSend;
        }
    }

    void OnDestroy()
    {
        // Clearing the flag makes the SendThread loop end at its next check.
        threadRunning.Set(lockObj, false);
    }

    /// <summary>
    /// Starts SendThread only if no thread exists yet; IsBackground keeps it from holding the
    /// process open on exit.
    /// </summary>
    void ThreadStart()
    {
        if (thread == null)
        {
            thread = new Thread(new ThreadStart(SendThread));
            thread.IsBackground = true;
            threadRunning.Set(lockObj, true);
            threadRunning.Set(lockObj, true);
            thread.Start();
        }
    }

    /// <summary>
    /// Clears the flag and aborts the old thread, logging any abort error, then under the lock
    /// clears the state and callback before starting a fresh thread.
    /// </summary>
    void ThreadRestart()
    {
        threadRunning.Set(lockObj, false);
        if( thread != null )
        {
            try
            {
                thread.Abort();
            }
            catch(Exception ex)
            {
                Debug.Log("スレッド停止:" + ex.ToString());
            }
        }
        lock(lockObj)
        {
            thread = null;
            sendState = SendState.None;
            onFinishedSend = null;
            ThreadStart();
        }
    }

    void SendThread()
    {
        // Not reset after a burst unless the time limit is hit, so the same command is sent again
        // on each pass until a new one is dequeued.
        CommandInfo command = null;
        commandTimer = Time.time;
        while (threadRunning.Get(lockObj))
        {
            lock (lockObj)
            {
                if (commands.Count > 0)
                {
                    command = commands.Dequeue();
                    onFinishedSend = command.Callback;
                    sendState = SendState.Sending;
                }
            }

            if (command == null)
            {
                Thread.Sleep(10);
            }
            else
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(Host), command.Port);
                byte[] data = new byte[] { 0x42, command.Command };

                // Ten packets go out back to back with no delay; each failure is logged and the
                // loop goes on.
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        using (UdpClient udpSend = new UdpClient(LocalPort))
                        {
                            udpSend.Send(data, data.Length, ep);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("client の　エラー------:" + e.ToString());
                    }
                }

                lock (lockObj)
                {
                    sendState = SendState.FinishedSend;
                }

                Thread.Sleep(10);

                lock (lockObj)
                {
                    float nowTime = Time.time;
                    float p = nowTime - commandTimer;

                    // For example, a thread started at 3.0 s whose burst ends at 4.1 s gives 1.1 ≥
                    // 1.0, so the flag is cleared and the thread ends.
                    if (p >= SendUpdLimitTime) // 送信コマンドを繰り返し送るの終了時間
                    {
                        command = null;
                        commandTimer = 0;
                        threadRunning.Set(lockObj, false);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends at most one command, the oldest queued, which is the one just added only if the queue
    /// was empty; the callback runs on the calling thread even if the send failed.
    /// </summary>
    void SendCmd()
    {
        CommandInfo command = null;

        if (commands.Count > 0)
        {
            command = commands.Dequeue();
            onFinishedSend = command.Callback;
            sendState = SendState.Sending;
        }

        if(command == null )
        {
            return;
        }

        IPEndPoint ep = new IPEndPoint(IPAddress.Parse(Host), command.Port);
        byte[] data = new byte[] { 0x42, command.Command };

        try
        {
            // A new client is bound to LocalPort for each packet and closed right after, even when
            // the send fails, freeing the port for the next send. If the port is taken, the error
            // is logged and that packet is not sent.
            using (UdpClient udpSend = new UdpClient(LocalPort))
            {
                udpSend.Send(data, data.Length, ep);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("client の　エラー------:" + e.ToString());
        }

        sendState = SendState.FinishedSend;

        var func = onFinishedSend;

        if (func != null)
        {
            func();
        }
    }

    /// <summary>
    /// StartCoroutine runs this up to the first yield at once, so the dequeue and first packet
    /// happen inside StartMasconSend. Ten packets follow 0.1 s apart, about 0.9 s from first to
    /// last, and the callback runs after each one.
    /// </summary>
    IEnumerator SendCmdCoroutine()
    {
        CommandInfo command = null;

        if (commands.Count > 0)
        {
            command = commands.Dequeue();
            onFinishedSend = command.Callback;
            sendState = SendState.Sending;
        }

        if (command == null)
        {
            yield break;
        }

        for( int count = 0;count < 10;count++)
        {
            Debug.Log("コマンド送信-----------:"+ command.Command+"   ,"+ count);

            System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Host), command.Port);
            byte[] data = new byte[] { 0x42, command.Command };

            try
            {
                using (UdpClient udpSend = new UdpClient(LocalPort))
                {
                    udpSend.Send(data, data.Length, endPoint);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("client の　エラー------:" + e.ToString());
            }

            sendState = SendState.FinishedSend;

            var func = onFinishedSend;

            if (func != null)
            {
                func();
            }
            yield return new WaitForSeconds(0.1f);
        }

       
    }

    /// <summary>
    /// Queues the command, then either starts the ten-packet repeat or sends one command right
    /// away.
    /// </summary>
    public void Send(byte cmd, int port, Action onFinishedSend = null)
    {
        commands.Enqueue(new CommandInfo(cmd, port, onFinishedSend));

        // マスコン操作機能がONになっていてマスコンF,R,L,Bの場合はコマンドを送ってみたという確認をする為に10回繰り返す様にする。
        // ここでRETURN
        if (StartMasconSend(cmd))
        {
            return;
        }

        SendCmd();
    }

    /// <summary>
    /// Sends the immediate.
    /// 優先度高
    /// 新規コマンド命令
    /// </summary>
    /// <param name="cmd">Cmd.</param>
    /// <param name="port">Port.</param>
    public void SendImmediate(byte cmd, int port)
    {
        // Dropping pending commands makes this command the next one dequeued.
        commands.Clear();
        commands.Enqueue(new CommandInfo(cmd, port, null));

        if(StartMasconSend(cmd))
        {
            return;
        }

        // A repeat still running would go on sending the old movement command after this one.
        if (repeatCoroutine != null)
        {
            StopCoroutine(repeatCoroutine);
            repeatCoroutine = null;
        }
        SendCmd();
    }

    /// <summary>
    /// Replaces the queue with the given commands but sends only the first now; the rest wait for a
    /// later send. This overload never starts the mascon repeat.
    /// </summary>
    public void SendImmediate(params CommandInfo[] command)
    {
        commands.Clear();

        foreach (var a in command)
        {
            commands.Enqueue(a);
        }

        if (repeatCoroutine != null)
        {
            StopCoroutine(repeatCoroutine);
            repeatCoroutine = null;
        }
        SendCmd();
    }

    /// <summary>
    /// Starts the masco send.
    /// マスコン操作機能が起動しているか
    /// マスコン操作機能がONになっていてマスコンF,R,L,Bの場合はコマンドを送ってみたという確認をする為に10回繰り返す様にする。
    /// </summary>
    /// <returns><c>true</c>, if masco send was started, <c>false</c> otherwise.</returns>
    /// <param name="cmd">Cmd.</param>
    private bool StartMasconSend(byte cmd)
    {
        // For example, with the mode ON, cmd 0x73 lies in 0x72..0x75, so the repeat starts and
        // true is returned; cmd 0x71, or the mode OFF, returns false and the caller sends once.
        if (PlayerData.Instance.GetMasconMode() != PlayerData.SwitchSelect.ON)
        {
            return false;
        }

        if (cmd < goUdpSend.SNXAPP_CMD_CUSTOMER2 ||
           cmd > goUdpSend.SNXAPP_CMD_CUSTOMER5)
        {
            return false;
        }

        // Only one repeat runs at a time: the old one stops without sending its remaining packets.
        if (repeatCoroutine != null)
        {
            StopCoroutine(repeatCoroutine);
        }

        repeatCoroutine = StartCoroutine(SendCmdCoroutine());

        return true;
    }

    Coroutine repeatCoroutine;
}
