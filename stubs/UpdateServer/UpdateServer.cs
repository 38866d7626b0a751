// Stand-in for the maker's update server: answers the product's update check with the update information of a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using DeviceStandIn;

namespace UpdateServerStandIn
{
    /// <summary>
    /// The device stand-in's HTTP server on a free port of 127.0.0.1 (or the port given): each GET is answered with the
    /// update information XML read from the file given at that moment (404 when the file is missing); the request
    /// targets are kept in order. Its requests are logged through <see cref="StandInNetwork.Log"/>.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private const string AddressTemplate = "http://127.0.0.1:{0}/r?keyword=prodversion&product=acc&current={{0}}&os={{1}}&lang={{2}}";

        private readonly HttpServer server;
        private readonly List<string> requests = new List<string>();

        private UpdateServer(string updateInfoFile, int port)
        {
            UpdateInfoFile = Path.GetFullPath(updateInfoFile);
            server = new HttpServer(IPAddress.Loopback, Answer, port);
        }

        /// <summary>Gets the file whose content answers each request.</summary>
        public string UpdateInfoFile { get; }

        public int Port
        {
            get { return server.Port; }
        }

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
            server.Dispose();
        }

        private HttpResponse Answer(HttpRequest request)
        {
            lock (requests)
            {
                requests.Add(request.Target);
            }

            if (request.Method != "GET")
            {
                return HttpResponse.Text("GET only\r\n", 405, "Method Not Allowed");
            }

            if (!File.Exists(UpdateInfoFile))
            {
                return HttpResponse.Text("No update information\r\n", 404, "Not Found");
            }

            return new HttpResponse(200, "OK", "text/xml; charset=utf-8", File.ReadAllBytes(UpdateInfoFile));
        }
    }
}
