// Stand-in for the time server (GET /cgi-bin/json) and the movie server (GET /movie/...), over HTTP on loopback.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    public class HttpDevice : IDisposable
    {
        public const int DefaultPort = 30880;

        public int Port { get; private set; }
        public string MovieDir { get; private set; }   // null: empty listing
        public string Prefix { get { return "http://127.0.0.1:" + Port + "/"; } }

        HttpListener listener;
        Thread thread;

        // movieDir defaults to FENVILOR_MOVIE_DIR.
        public HttpDevice(int port = DefaultPort, string movieDir = null)
        {
            Port = port;
            MovieDir = movieDir ?? Environment.GetEnvironmentVariable("FENVILOR_MOVIE_DIR");
        }

        public void Start()
        {
            if (listener != null) return;
            listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            var current = listener;
            thread = new Thread(() => Serve(current)) { IsBackground = true, Name = "http " + Port };
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            thread.Join();
            listener = null;
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        void Serve(HttpListener current)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;   // listener closed by Stop
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("http: error " + e.Message);
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            string method = context.Request.HttpMethod;
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            int status = 404;
            byte[] body = new byte[0];
            string type = "text/plain";

            if (method == "GET" && path == "/cgi-bin/json")
            {
                double now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                body = Encoding.UTF8.GetBytes("{\"st\": " + now.ToString("0.000", CultureInfo.InvariantCulture) + "}");
                type = "application/json";
                status = 200;
            }
            else if (method == "GET" && path == "/movie/list.txt")
            {
                body = Encoding.UTF8.GetBytes(string.Join("\n", MovieFiles()));
                status = 200;
            }
            else if (method == "GET" && path.StartsWith("/movie/"))
            {
                string name = path.Substring("/movie/".Length);
                if (MovieFiles().Contains(name))
                {
                    body = File.ReadAllBytes(Path.Combine(MovieDir, name));
                    type = "application/octet-stream";
                    status = 200;
                }
            }

            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
            Console.WriteLine("http: {0} {1} {2}", method, path, status);
        }

        // Plain file names in the movie folder (not list.txt), sorted by name.
        string[] MovieFiles()
        {
            if (MovieDir == null || !Directory.Exists(MovieDir)) return new string[0];
            return Directory.GetFiles(MovieDir)
                .Select(Path.GetFileName)
                .Where(n => n != "list.txt")
                .OrderBy(n => n, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
