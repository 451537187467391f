// Stand-in for the toy train: takes the two-byte UDP commands on ports 30863/30864,
// streams camera frames (JPEG files cut into 1028-byte packets) to port 30865 and answers its network name (SSID).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class TrainDevice : IDisposable
    {
        public const int CommandPort = 30863;
        public const int SecondPort = 30864;
        public const int FramePort = 30865;
        public const int ChunkSize = 1024;
        public const int PacketSize = 1028;
        public const int FramesPerSecond = 5;

        public string Host { get; private set; }
        public string Ssid { get; set; }
        public string FramesFolder { get; private set; }
        /// <summary>Raised for each command received: the command byte and the port it came on.</summary>
        public event Action<byte, int> Received;

        readonly object sync = new object();
        readonly List<Socket> sockets = new List<Socket>();
        readonly List<Thread> threads = new List<Thread>();
        Socket frameSocket;
        volatile bool running;
        IPAddress streamTarget;   // null when not streaming
        List<byte[]> frames = new List<byte[]>();
        int nextFrame;

        // host, ssid and framesFolder default to FENVILOR_TRAIN_HOST / "FENVILOR_TRAIN" / FENVILOR_TRAIN_FRAMES (or frames/ next to Devices.exe).
        public TrainDevice(string host = null, string ssid = null, string framesFolder = null)
        {
            Host = host ?? Environment.GetEnvironmentVariable("FENVILOR_TRAIN_HOST") ?? "127.0.0.2";
            Ssid = ssid ?? "FENVILOR_TRAIN";
            FramesFolder = framesFolder ?? Environment.GetEnvironmentVariable("FENVILOR_TRAIN_FRAMES")
                ?? Path.Combine(Path.GetDirectoryName(typeof(TrainDevice).Assembly.Location), "frames");
        }

        public void Start()
        {
            if (running) return;
            running = true;
            frameSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            foreach (int port in new[] { CommandPort, SecondPort })
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Parse(Host), port));
                sockets.Add(socket);
                var thread = new Thread(() => ReceiveLoop(socket, port)) { IsBackground = true, Name = "train " + port };
                threads.Add(thread);
            }
            threads.Add(new Thread(StreamLoop) { IsBackground = true, Name = "train frames" });
            foreach (var thread in threads) thread.Start();
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            lock (sync) streamTarget = null;
            foreach (var socket in sockets) socket.Close();
            foreach (var thread in threads) thread.Join();
            frameSocket.Close();
            sockets.Clear();
            threads.Clear();
        }

        public void Dispose()
        {
            Stop();
        }

        public static string CommandName(byte cmd)
        {
            switch (cmd)
            {
                case 0x70: return "ChangeAudienceCamera";
                case 0x71: return "ChangeDriverCamera";
                case 0x72: return "GearFast";
                case 0x73: return "GearBack";
                case 0x74: return "GearSlow";
                case 0x75: return "GearStop";
                case 0x76: return "TransferStart";
                case 0x77: return "TransferStop";
                case 0x79: return "RecordStart";
                case 0x80: return "RecordStop";
                case 0x00: return "Whisle";
                case 0x78: return "SSID";
                default: return "Unknown";
            }
        }

        // Cuts a JPEG into 1028-byte packets: 1024 data bytes (zero-padded), 0xFF,
        // marker (0xDA first, 0xD9 last, 0xDD between), sequence number big-endian. At least two packets.
        public static List<byte[]> Packetize(byte[] jpeg)
        {
            int count = Math.Max(2, (jpeg.Length + ChunkSize - 1) / ChunkSize);
            var packets = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                var packet = new byte[PacketSize];
                int offset = i * ChunkSize;
                if (offset < jpeg.Length)
                    Array.Copy(jpeg, offset, packet, 0, Math.Min(ChunkSize, jpeg.Length - offset));
                packet[1024] = 0xFF;
                packet[1025] = i == 0 ? (byte)0xDA : i == count - 1 ? (byte)0xD9 : (byte)0xDD;
                packet[1026] = (byte)(i >> 8);
                packet[1027] = (byte)i;
                packets.Add(packet);
            }
            return packets;
        }

        void ReceiveLoop(Socket socket, int port)
        {
            var buffer = new byte[2048];
            while (running)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref sender);
                }
                catch (Exception)
                {
                    if (running) continue;   // e.g. an ICMP "port unreachable" reported on the socket
                    return;                  // socket closed by Stop
                }
                if (length < 2 || buffer[0] != 0x42) continue;
                byte cmd = buffer[1];
                Console.WriteLine("train: {0} (0x{1:X2}) on {2}", CommandName(cmd), cmd, port);
                var received = Received;
                if (received != null) received(cmd, port);
                var from = (IPEndPoint)sender;
                if (cmd == 0x76) StartStreaming(from.Address);
                else if (cmd == 0x77) lock (sync) streamTarget = null;
                else if (cmd == 0x78) AnswerSsid(socket, from, buffer, length);
            }
        }

        void AnswerSsid(Socket socket, IPEndPoint from, byte[] buffer, int length)
        {
            if (length > 2)
            {
                Ssid = Encoding.UTF8.GetString(buffer, 2, length - 2);
                Console.WriteLine("train: SSID set to {0}", Ssid);
            }
            var name = Encoding.UTF8.GetBytes(Ssid);
            var reply = new byte[2 + name.Length];
            reply[0] = 0x42;
            reply[1] = 0x78;
            name.CopyTo(reply, 2);
            socket.SendTo(reply, from);
        }

        void StartStreaming(IPAddress target)
        {
            var files = Directory.Exists(FramesFolder)
                ? Directory.GetFiles(FramesFolder)
                    .Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray()
                : new string[0];
            var loaded = files.Select(File.ReadAllBytes).ToList();
            lock (sync)
            {
                frames = loaded;
                nextFrame = 0;
                streamTarget = target;
            }
        }

        void StreamLoop()
        {
            while (running)
            {
                IPAddress target;
                byte[] frame = null;
                lock (sync)
                {
                    target = streamTarget;
                    if (target != null && frames.Count > 0)
                    {
                        frame = frames[nextFrame];
                        nextFrame = (nextFrame + 1) % frames.Count;
                    }
                }
                if (frame != null)
                {
                    var to = new IPEndPoint(target, FramePort);
                    try
                    {
                        foreach (var packet in Packetize(frame)) frameSocket.SendTo(packet, to);
                    }
                    catch (Exception) { }
                }
                Thread.Sleep(1000 / FramesPerSecond);
            }
        }
    }
}
