// Test helper: the train stand-in (on 127.0.0.2 unless told otherwise), started for one test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Devices;

namespace Fenvilor.Tests
{
    /// <summary>The train stand-in, keeping each command it gets with the time it came.</summary>
    internal sealed class Train : IDisposable
    {
        // Its frames are named: the test runner shadow-copies Devices.dll away from its frames folder.
        readonly TrainDevice device;
        readonly List<KeyValuePair<byte, DateTime>> got = new List<KeyValuePair<byte, DateTime>>();

        public Train(string host = "127.0.0.2")
        {
            device = new TrainDevice(host, null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "frames"));
            device.Received += (cmd, port) => { lock (got) got.Add(new KeyValuePair<byte, DateTime>(cmd, DateTime.UtcNow)); };
            device.Start();
        }

        public int Count(byte cmd) { return Times(cmd).Length; }

        public DateTime[] Times(byte cmd) { lock (got) return got.Where(p => p.Key == cmd).Select(p => p.Value).ToArray(); }

        /// <summary>Sends a command to the train by hand, from this machine (frames then come to port 30865 here).</summary>
        public void Send(byte cmd)
        {
            using (var client = new UdpClient()) client.Send(new byte[] { 0x42, cmd }, 2, new IPEndPoint(IPAddress.Parse(device.Host), TrainDevice.SecondPort));
        }

        public TrainDevice Device { get { return device; } }

        public void Clear() { lock (got) got.Clear(); }

        public void Dispose() { device.Stop(); }
    }
}
