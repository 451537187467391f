/*
 * Receives frame data over UDP on a background thread and hands the latest complete frame to the
 * main thread. Awake starts the thread, which binds the port and feeds each datagram to a
 * UdpPacket assembler. Any finished frame is stored under _syncObject, and main-thread code polls
 * IsJpgChange and reads the bytes with GetJpgData. Abort, also run from OnDestroy, clears the
 * running flag and closes the socket, so the blocking Receive returns and the loop exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Framework;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class goUdpReceive : goBehaviourBase
{
	// ポート
	const int _port = 30865;

	Thread _thread;
	private object _syncObject = new object();
	/// <summary>
	/// Loop flag shared between Abort on the main thread and the receive loop, always read and
	/// written with _syncObject.
	/// </summary>
	private AtomicBool running = new AtomicBool();

	// 受信データ
	private List<byte> _jpgRawDataList = new List<byte>();
	private UdpClient	_client;
	private ushort		indexForMJPGRawData = 0;
	/// <summary>
	/// Last complete frame. The receive thread replaces it as a whole, and it is read under the
	/// same lock.
	/// </summary>
	private byte[]		_jpgData;
	/// <summary>
	/// Set when a new frame arrives and cleared by GetJpgData(true).
	/// </summary>
	private bool 		_jpgChange = false;

    UdpPacket packet;

    private bool inited = false;

    public bool IsInit
    {
        get { return inited; }
    }


	public virtual void Awake()
	{
		_thread = new Thread(new ThreadStart(receiveThread));
		// A background thread, so it does not keep the process alive on exit.
		_thread.IsBackground = true;
		running.Set(_syncObject, true);
		_thread.Start();
	}

    void Start()
    {
        inited = true;
    }

	/// <summary>
	/// Closing the socket ends a Receive that is waiting, so the thread stops and frees the port.
	/// </summary>
	public void Abort()
	{
		running.Set(_syncObject, false);
		if (_client != null)
		{
			_client.Close();
		}
	}

	void OnDestroy()
	{
		Abort();
	}
	// 受信スレッド
	private void receiveThread()
	{
		_client = new UdpClient(_port);

        packet = new UdpPacket();

        // Receive blocks until a packet arrives or Abort closes the socket.
        while (running.Get(_syncObject))
		{
			try
			{
				IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
				byte[] data = _client.Receive(ref remoteEP);

				receiveAnalysis(data);
			}
			catch (Exception e)
			{
				// A socket closed by Abort is no receive error.
				if (running.Get(_syncObject))
				{
					Debug.Log(e.ToString());
				}
			}
		}
		_client.Close();
	}

	// 受信データ解析
	private void receiveAnalysis(byte[] data)
	{
		// Datagrams shorter than 1028 bytes are dropped before they reach the assembler.
		if (data.Length < 1028) {
			return;
		}

        // setPacket returns null while a frame is incomplete. A one-byte result is ignored too, so
        // only longer arrays replace the stored frame.
        byte[] get = packet.setPacket(data, data.Length);

        if (get != null)
        {
            if (get.Length != 1)
            {
                lock (_syncObject)
                {
                    // Only the newest frame is kept; an unread earlier one is overwritten.
                    _jpgData = get;
                    _jpgChange = true;
                }
            }
        }
	}

	private void recieveAnalysisOrigin(byte[] data) {
		if (data.Length < 1028) {
			return;
		}

		// Bytes 0 to 1023 carry the payload, and byte 1024 must be 0xff. Byte 1025 selects the
		// packet kind, and bytes 1026 to 1027 hold a big-endian sequence number, e.g. 0x00 0x02
		// means 2.
		if (data[1024] == 0xff) {
			switch (data[1025]) {
				case 0xda:	// start
					if (data[1026] == 0x00 && data[1027] == 0x00) {
						indexForMJPGRawData = 0;
					}
					break;
				case 0xD9:	// End
				case 0xdd:	// Reset command
					// Every following packet advances the expected sequence number by one.
					indexForMJPGRawData++;
					break;
				default:	// ERROR
					indexForMJPGRawData = 0xffff;
					_jpgRawDataList.Clear();
					break;
			}

			// A packet is kept only when its number equals the expected one. A mismatch drops the
			// partial frame and sets the expected number to 0xffff.
			if (indexForMJPGRawData == ((data[1026]<<8) + data[1027])) {
				for (int i = 0 ; i < 1024 ; i++) {
					_jpgRawDataList.Add(data[i]);
				}

				// An end packet publishes everything collected so far as one frame.
				if (data[1025] == 0xd9) {
					lock (_syncObject) {
						_jpgData = _jpgRawDataList.ToArray();
						_jpgChange = true;
					}
					_jpgRawDataList.Clear();
				}
			} else {
				indexForMJPGRawData = 0xffff;
				_jpgRawDataList.Clear();
			}
		} else {
			indexForMJPGRawData = 0xffff;
			_jpgRawDataList.Clear();
		}
	}

	/// <summary>
	/// Returns the shared array itself, not a copy, or null until the first frame arrives. With
	/// jpgGet false it reads without clearing the change flag.
	/// </summary>
	public byte[] GetJpgData(bool jpgGet=true)
	{
		lock (_syncObject)
		{
			if (_jpgData != null) {
				if(jpgGet){
					_jpgChange = false;
				}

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
}
