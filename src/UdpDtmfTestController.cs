/*
 * Test screen that shows frames received over UDP and logs DTMF pad triggers. A background thread
 * receives packets, reassembles them into frames, and hands each finished frame to Update under
 * _syncObject. Update puts the Jasc_CF35_Header resource bytes in front of the frame and loads the
 * result into the texture shown by the RawImage. Connect must run before StartReceive, since the
 * thread reads from reciever. DtmfReady must run before DtmfRun.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class UdpDtmfTestController : MonoBehaviour
{
    private const int RecieverPort = 30865;
    private const int SenderPort = 30863;
    private UdpClient reciever;
    private UdpClient _client;

    private ushort indexForMJPGRawData;
    /// <summary>
    /// Only the receive thread touches _jpgRawDataList. _jpgData and _jpgChange are shared with the
    /// main thread and are read or written only inside the lock.
    /// </summary>
    private List<byte> _jpgRawDataList = new List<byte>();
    private byte[] _jpgData;
    private bool _jpgChange;
    private object _syncObject = new object();

    [SerializeField]
    private UnityEngine.UI.RawImage image;
    private Texture2D texture;
    private TextAsset _jpgHeader;
    private UdpClient sender;

    private Thread _thread;
    private bool isUdpRecieving;
    private bool isDtmfRunning;

	private void Start()
	{
        _jpgHeader = Resources.Load<TextAsset>("Jasc_CF35_Header");

        texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        image.texture = texture;

        // Reading Instance here creates the DTMF helper from its prefab if the scene has none.
        Fenvilor.DTMF.DTMFHelper.Instance.OnTrig += (obj) =>
        {
            Debug.Log("OnTrig:" + obj);
        };
	}

	private void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause:" + pause);
        // Pausing stops both receiving and DTMF; nothing in this class restarts them on resume.
        if( pause)
        {
            StopReceieve();

            DtmfStop();
        }
    }

	/// <summary>
	/// Leaving the screen stops the receive thread and frees both ports.
	/// </summary>
	private void OnDestroy()
	{
		StopReceieve();
	}

	private void Update ()
    {
        if( isUdpRecieving)
        {
            if( IsJpgChange())
            {
                byte[] jpgData = GetJpgData();
                // The buffer holds the header plus the frame; e.g. a three-packet frame adds 3 ×
                // 1024 = 3072 bytes after the header.
                byte[] loadData = new byte[_jpgHeader.bytes.Length + jpgData.Length];
                _jpgHeader.bytes.CopyTo(loadData, 0);
                jpgData.CopyTo(loadData, _jpgHeader.bytes.Length);
                // LoadImage resizes the 1×1 texture to the decoded image.
                texture.LoadImage(loadData);
                texture.Apply();
            }
        }
	}

    private void Recieve()
    {
        // The loop never ends by itself: errors are logged and receiving continues. StopReceieve
        // ends the thread.
        while (true)
        {
            try
            {
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                // Blocks until a datagram arrives from any sender.
                byte[] data = reciever.Receive(ref endPoint);

                receiveAnalysis(data);
            }
            catch (System.Exception e)
            {
                //受信に失敗
                Debug.LogError(e);
            }
        }
    }

    private void receiveAnalysis(byte[] data)
    {
        // Each packet carries 1024 payload bytes and a 4-byte trailer. Byte 1024 must be 0xff,
        // byte 1025 gives the packet kind, and bytes 1026–1027 hold the big-endian index. Shorter
        // packets are ignored without touching the assembly state.
        if (data.Length < 1028)
        {
            return;
        }

        switch (data[1024])
        {
            case 0xff:
                // 0xDA with index 0 starts a frame, and 0xDD and 0xD9 advance the expected index.
                // Any other kind drops the frame in progress.
                switch (data[1025])
                {
                    case 0xDA:
                        {
                            if ((data[1026] == 0x00) && (data[1027] == 0x00))
                            {
                                indexForMJPGRawData = 0;
                            }
                        }
                        break;
                    case 0xD9:
                    case 0xDD:
                        {
                            indexForMJPGRawData++;
                        }
                        break;
                    default:
                        {
                            indexForMJPGRawData = 0xffff;
                            _jpgRawDataList.Clear();
                        }
                        break;
                }

                // Example: 0xDA with index 0 sets the expected index to 0 and appends; 0xDD with
                // index 1 raises it to 1 and appends; 0xD9 with index 2 appends and publishes 3072
                // bytes. A packet whose index does not match drops the partial frame.
                if ((data[1026] * 256 + data[1027]) == indexForMJPGRawData)
                {
                    for (int i = 0; i < 1024; i++)
                    {
                        _jpgRawDataList.Add(data[i]);
                    }

                    if (data[1025] == 0xD9)
                    {
                        lock (_syncObject)
                        {
                            // ToArray gives a new array per frame, so an array already handed out
                            // by GetJpgData is not changed by later packets.
                            _jpgData = _jpgRawDataList.ToArray();
                            _jpgChange = true;
                        }
                        _jpgRawDataList.Clear();
                    }
                }
                else
                {
                    indexForMJPGRawData = 0xffff;
                    _jpgRawDataList.Clear();
                }
                break;
            default:
                indexForMJPGRawData = 0xffff;
                _jpgRawDataList.Clear();
                break;
        }
    }

    /// <summary>
    /// Returns null until the first frame arrives. Passing false reads the frame without clearing
    /// the change flag.
    /// </summary>
    public byte[] GetJpgData(bool jpgGet = true)
    {
        lock (_syncObject)
        {
            if (_jpgData != null)
            {
                if (jpgGet) { _jpgChange = false; }
                return _jpgData;
            }
        }
        return null;
    }

    public bool IsJpgChange()
    {
        bool change = false;
        lock (_syncObject)
        {
            change = _jpgChange;
        }
        return change;
    }

    public void Connect()
    {
        reciever = new UdpClient(RecieverPort);

        sender = new UdpClient(SenderPort);
    }

    public void StartReceive()
    {
        // A second call while receiving is ignored.
        if (isUdpRecieving) { return; }

        isUdpRecieving = true;
        _thread = new Thread(Recieve);
        _thread.IsBackground = true;
        _thread.Start();
    }

    public void StopReceieve()
    {
        // Does nothing unless StartReceive ran. Otherwise it aborts the thread and closes both
        // clients, so Connect is needed again before the next StartReceive.
        if (!isUdpRecieving) { return; }

        isUdpRecieving = false;
        
        lock(_syncObject)
        {
            _thread.Abort();
            reciever.Close();
            sender.Close();
        }
    }

    public void DtmfReady()
    {
        // The ready callback is empty. DtmfRun can follow as soon as this returns, because Ready
        // calls back synchronously.
        Fenvilor.DTMF.DTMFHelper.Instance.Ready(() =>
        {
        });
    }

    public void DtmfRun()
    {
        Fenvilor.DTMF.DTMFHelper.Instance.Run();
    }

    public void DtmfStop()
    {
        Fenvilor.DTMF.DTMFHelper.Instance.Stop();
    }
}
