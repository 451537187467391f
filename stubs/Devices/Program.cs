// Stand-in for the other machines the app talks to: runs the toy train (UDP) and the time and movie servers (HTTP)
// on loopback until standard input ends or a line "quit" is read.
using System;
using System.IO;

namespace Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

            string ssid = null;
            int httpPort = HttpDevice.DefaultPort;
            bool runTrain = true, runHttp = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ssid" && i + 1 < args.Length) ssid = args[++i];
                else if (args[i] == "--http-port" && i + 1 < args.Length) httpPort = int.Parse(args[++i]);
                else if (args[i] == "--no-train") runTrain = false;
                else if (args[i] == "--no-http") runHttp = false;
                else
                {
                    Console.Error.WriteLine("usage: Devices.exe [--ssid NAME] [--http-port N] [--no-train] [--no-http]");
                    return 2;
                }
            }

            TrainDevice train = runTrain ? new TrainDevice(null, ssid) : null;
            HttpDevice http = runHttp ? new HttpDevice(httpPort) : null;
            if (train != null) train.Start();
            if (http != null) http.Start();

            string trainText = train != null ? "train on " + train.Host + " (SSID " + train.Ssid + ")" : null;
            string httpText = http != null ? "http on " + http.Prefix : null;
            Console.WriteLine("devices: " + (trainText != null && httpText != null ? trainText + ", " + httpText : trainText ?? httpText ?? "nothing"));

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }

            if (train != null) train.Stop();
            if (http != null) http.Stop();
            return 0;
        }
    }
}
