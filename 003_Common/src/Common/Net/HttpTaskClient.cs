using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
namespace Common.Net
{

    /// <summary>
    /// Each call builds its own WebClient and disposes it when the call ends; cancellation reaches
    /// the request only through WebClient.CancelAsync.
    /// </summary>
    internal class HttpTaskClient : IHttpTaskClient
    {
        private const string PostMethod = "POST";
        private const string LinkLocalPrefix = "169.254";

        public async Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, CancellationToken ct)
        {
            using (var client = CreateWebClient(uri, credentials))
            {
                Task<string> task = client.UploadStringTaskAsync(uri, PostMethod, contentData);
                // Registered after the request has started, so CancelAsync has something to
                // cancel; a token that is already cancelled runs it at once.
                CancellationTokenRegistration registration = ct.Register(client.CancelAsync);
                // Disposed before the client, so a late cancellation never calls CancelAsync on a
                // disposed WebClient.
                using (registration)
                {
                    var x = await task.ConfigureAwait(false);
                    return x;
                }
            }
        }

        public async Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, string contentType, CancellationToken ct)
        {
            using (var client = CreateWebClient(uri, credentials))
            {
                client.Headers.Add(HttpRequestHeader.ContentType, contentType);
                Task<string> task = client.UploadStringTaskAsync(uri, PostMethod, contentData);
                CancellationTokenRegistration registration = ct.Register(client.CancelAsync);

                using (registration)
                {
                    var x = await task.ConfigureAwait(false);
                    return x;
                }
            }
        }

        public async Task<string> DownloadStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct)
        {
            using (var client = CreateWebClient(uri, credentials))
            {
                Task<string> task = client.DownloadStringTaskAsync(uri);
                CancellationTokenRegistration registration = ct.Register(client.CancelAsync);
                using (registration)
                {
                    var x = await task.ConfigureAwait(false);
                    return x;
                }
            }
        }

        private static WebClient CreateWebClient(Uri uri, NetworkCredential credentials)
        {
            WebClient client = null;

            try
            {
                client = new WebClient() { Credentials = credentials };
                RemoveProxyIfLinkLocal(uri, client);
                var output = client;
                // Clearing the local hands the client to the caller; the finally block disposes it
                // only when setup throws.
                client = null;
                return output;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }
        }

        private static void RemoveProxyIfLinkLocal(Uri uri, WebClient client)
        {
            // 169.254.x.x is the IPv4 link-local range, which a proxy cannot reach, so such hosts
            // are called directly.
            if (uri.Host.StartsWith(LinkLocalPrefix, StringComparison.Ordinal))
            {
                client.Proxy = null;
            }
        }
    }
}
