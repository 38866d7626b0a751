// Stand-in for a network device's web server: one listening port of a loopback address per device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>
    /// A small HTTP/1.1 server on one address and a free port: reads each request of a connection (keep-alive) and
    /// writes the handler's response.
    /// </summary>
    internal sealed class HttpServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Func<HttpRequest, HttpResponse> handler;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public HttpServer(IPAddress address, Func<HttpRequest, HttpResponse> handler, int port = 0)
        {
            this.handler = handler;
            listener = new TcpListener(address, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public int Port { get; }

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
                var buffer = new RequestBuffer();
                try
                {
                    while (true)
                    {
                        var request = await HttpRequest.ReadAsync(stream, buffer, stop.Token);
                        if (request == null)
                        {
                            return;
                        }

                        HttpResponse response;
                        try
                        {
                            response = handler(request);
                        }
                        catch (Exception e)
                        {
                            StandInNetwork.Trace("error: " + e);
                            response = HttpResponse.Text(e.Message + "\r\n", 500, "Internal Server Error");
                        }

                        StandInNetwork.Trace(request.Method + " " + client.Client.LocalEndPoint + request.Target + " -> " + response.Status);
                        await response.WriteAsync(stream, request.KeepAlive, stop.Token);
                        if (!request.KeepAlive || response.StreamedBody != null)
                        {
                            return;
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
                {
                    // The client or the stand-in closed the connection.
                }
            }
        }
    }
}
