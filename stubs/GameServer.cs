// Stand-in for the game server: an HTTP server on 127.0.0.1 (a free port) that answers each path with
// the reply it was given (or an error with a code) and keeps each request's path and body. It computes
// nothing of the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Stubs
{
    public class GameServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, KeyValuePair<int, string>> replies = new Dictionary<string, KeyValuePair<int, string>>();
        private readonly List<(string Path, string Body)> requests = new List<(string Path, string Body)>();
        private readonly Thread thread;

        public GameServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public string Url { get; private set; }

        /// <summary>Every request so far, oldest first.</summary>
        public List<(string Path, string Body)> Requests
        {
            get { lock (requests) { return new List<(string Path, string Body)>(requests); } }
        }

        public void Reply(string path, string json)
        {
            lock (replies) { replies[path] = new KeyValuePair<int, string>(200, json); }
        }

        /// <summary>Answers path with HTTP 500 and {"ErrorCode":code}.</summary>
        public void Fail(string path, int code)
        {
            lock (replies) { replies[path] = new KeyValuePair<int, string>(500, "{\"ErrorCode\":" + code + "}"); }
        }

        /// <summary>Each NAME.json answers /NAME; a file holding an ErrorCode answers as that error.</summary>
        public void LoadFolder(string dir)
        {
            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                string path = "/" + Path.GetFileNameWithoutExtension(file);
                string json = File.ReadAllText(file);
                using (var doc = JsonDocument.Parse(json))
                {
                    JsonElement code;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("ErrorCode", out code))
                    {
                        Fail(path, code.GetInt32());
                        continue;
                    }
                }
                Reply(path, json);
            }
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (requests) { requests.Add((path, body)); }
                KeyValuePair<int, string> reply;
                bool known;
                lock (replies) { known = replies.TryGetValue(path, out reply); }
                if (!known)
                {
                    reply = new KeyValuePair<int, string>(404, "{}");
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Value);
                context.Response.StatusCode = reply.Key;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
            thread.Join();
        }
    }
}
