// Stand-in for the maker's update server: answers the product's update check with the update information of a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UpdateServerStandIn
{
    /// <summary>
    /// A small HTTP server on a free port of 127.0.0.1 (or the port given): each GET is answered with the update
    /// information XML read from the file given at that moment (404 when the file is missing); the request targets
    /// are kept in order.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private const string AddressTemplate = "http://127.0.0.1:{0}/r?keyword=prodversion&product=acc&current={{0}}&os={{1}}&lang={{2}}";

        private readonly TcpListener listener;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly List<string> requests = new List<string>();

        private UpdateServer(string updateInfoFile, int port)
        {
            UpdateInfoFile = Path.GetFullPath(updateInfoFile);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public static Action<string> Log { get; set; }

        /// <summary>Gets the file whose content answers each request.</summary>
        public string UpdateInfoFile { get; }

        public int Port { get; }

        /// <summary>
        /// Gets the value for the program's UpdateServerAddress setting: this server, with the places for the
        /// program's version, operating system and language.
        /// </summary>
        public string UpdateServerAddress
        {
            get { return string.Format(CultureInfo.InvariantCulture, AddressTemplate, Port); }
        }

        /// <summary>Gets the targets (path and query) of the requests received so far.</summary>
        public IList<string> Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToArray();
                }
            }
        }

        public static UpdateServer Start(string updateInfoFile, int port = 0)
        {
            return new UpdateServer(updateInfoFile, port);
        }

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }

                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var requestLine = await ReadHeadAsync(stream);
                    if (requestLine == null)
                    {
                        return;
                    }

                    var parts = requestLine.Split(' ');
                    var method = parts[0];
                    var target = parts.Length > 1 ? parts[1] : "/";
                    lock (requests)
                    {
                        requests.Add(target);
                    }

                    var response = Answer(method);
                    Trace(method + " " + target + " -> " + response.Item1);
                    await WriteAsync(stream, response.Item1, response.Item2, response.Item3);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException)
                {
                }
            }
        }

        private Tuple<string, string, byte[]> Answer(string method)
        {
            if (method != "GET")
            {
                return Tuple.Create("405 Method Not Allowed", "text/plain", Encoding.ASCII.GetBytes("GET only\r\n"));
            }

            if (!File.Exists(UpdateInfoFile))
            {
                return Tuple.Create("404 Not Found", "text/plain", Encoding.ASCII.GetBytes("No update information\r\n"));
            }

            return Tuple.Create("200 OK", "text/xml; charset=utf-8", File.ReadAllBytes(UpdateInfoFile));
        }

        private async Task<string> ReadHeadAsync(NetworkStream stream)
        {
            var head = new StringBuilder();
            var buffer = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                if (await stream.ReadAsync(buffer, 0, 1, stop.Token) == 0)
                {
                    return null;
                }

                head.Append((char)buffer[0]);
            }

            return head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None)[0];
        }

        private async Task WriteAsync(NetworkStream stream, string status, string contentType, byte[] body)
        {
            var head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " +
                body.Length.ToString(CultureInfo.InvariantCulture) + "\r\nConnection: close\r\n\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(headBytes, 0, headBytes.Length, stop.Token);
            await stream.WriteAsync(body, 0, body.Length, stop.Token);
        }

        private static void Trace(string message)
        {
            var log = Log;
            if (log != null)
            {
                log(message);
            }
        }
    }
}
