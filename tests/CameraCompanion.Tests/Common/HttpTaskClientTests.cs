/*
 * A real HttpListener on a free loopback port, using Basic authentication, serves requests in a
 * background loop. A request with the password pass gets back its user name, content type and body
 * joined by colons, and any other password gets 401 with a Basic challenge. HttpTaskClient is
 * checked against it for an upload and a failing download, and closing the listener in Dispose
 * ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public sealed class HttpTaskClientTests : IDisposable
    {
        /// <summary>
        /// Basic authentication makes the listener hand each request an HttpListenerBasicIdentity
        /// that holds the password in plain text.
        /// </summary>
        private readonly HttpListener listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic };
        private readonly Uri address;

        public HttpTaskClientTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read and then
            // released so HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            address = new Uri("http://127.0.0.1:" + port + "/");
            // Uri.ToString gives the trailing slash HttpListener requires in a prefix.
            listener.Prefixes.Add(address.ToString());
            listener.Start();
            // The loop is started without awaiting so the constructor can return; it serves
            // requests until the listener closes.
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public async Task PostedTextReachesTheServerWithTheCredentials()
        {
            var answer = await new HttpTaskClient().UploadStringAsync(new Uri(address, "echo"), new NetworkCredential("root", "pass"), "hello", "text/plain", CancellationToken.None);

            Assert.Equal("root:text/plain:hello", answer);
        }

        [Fact]
        public async Task WrongPasswordFailsWithUnauthorized()
        {
            var error = await Assert.ThrowsAsync<WebException>(() => new HttpTaskClient().DownloadStringAsync(new Uri(address, "echo"), new NetworkCredential("root", "wrong"), CancellationToken.None));

            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // When Dispose closes the listener the pending await throws, and the loop ends
                    // here.
                    return;
                }

                // The listener itself answers requests that carry no credentials, so every context
                // reaching this line has a Basic identity.
                var identity = (HttpListenerBasicIdentity)context.User.Identity;
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }

                // The 401 with WWW-Authenticate reaches the client as a WebException whose
                // response has status Unauthorized.
                if (identity.Password != "pass")
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
                    context.Response.Close();
                    continue;
                }

                // For the upload test this gives root:text/plain:hello.
                var answer = System.Text.Encoding.UTF8.GetBytes(identity.Name + ":" + context.Request.ContentType + ":" + body);
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
