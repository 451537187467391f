// The example start: loads the first scene (Terms, or the scene named as first argument), runs the
// player loop at 30 frames a second and reads commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Fenvilor.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            Console.InputEncoding = new UTF8Encoding(false);
            var host = new Host();
            host.Start(args.Length > 0 ? args[0] : Scenes.Terms);

            var input = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                input.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            while (!Engine.QuitRequested)
            {
                string line;
                if (input.TryTake(out line))
                {
                    host.Execute(line);
                    continue;
                }
                if (Engine.Paused)
                {
                    Thread.Sleep(30);
                    continue;
                }
                Engine.WaitForNextFrame();
                Engine.Frame();
            }
            return 0;
        }
    }
}
