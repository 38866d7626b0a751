/*
 * Wraps WebClient to POST or GET strings using the given credentials and return the response body
 * as a task. Each call builds a fresh client through CreateWebClient, which sets the credentials,
 * clears the proxy for link-local hosts and adds a name/version User-Agent; the client is disposed
 * when the request ends. The cancellation token is hooked to CancelAsync only while the request is
 * awaited.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Settings;

namespace Common.Net
{
    internal class BasicAuthenticationHttpTaskClient : IBasicAuthenticationHttpTaskClient
    {
        private const string PostMethod = "POST";
        private const string LinkLocalPrefix = "169.254";

        private const string ProductNameVersionDelimiter = "/";

        private readonly IProductNameSetting productNameSetting;
        private readonly IProductVersion productVersion;

        public BasicAuthenticationHttpTaskClient(IProductNameSetting productNameSetting, IProductVersion productVersion)
        {
            this.productNameSetting = productNameSetting;
            this.productVersion = productVersion;
        }

        public async Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                var resultContentTask = webClient.UploadStringTaskAsync(uri, PostMethod, contentData);
                // Cancelling the token aborts the pending request through CancelAsync, so the
                // awaited task ends as cancelled; the registration is disposed before the client.
                using (ct.Register(webClient.CancelAsync))
                {
                    // ConfigureAwait(false) resumes without the caller's synchronization context.
                    return await resultContentTask.ConfigureAwait(false);
                }
            }
        }

        public async Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, string contentType, CancellationToken ct)
        {
            using(var webClient = CreateWebClient(uri, credentials))
            {
                // This is the only difference from the other overload: an explicit Content-Type
                // header is set before the request starts.
                webClient.Headers.Add(HttpRequestHeader.ContentType, contentType);
                var resultContentTask = webClient.UploadStringTaskAsync(uri, PostMethod, contentData);
                using (ct.Register(webClient.CancelAsync))
                {
                    return await resultContentTask.ConfigureAwait(false);
                }
            }
        }

        public async Task<string> DownloadStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct)
        {
            using (var webClient = CreateWebClient(uri, credentials))
            {
                var resultContentTask = webClient.DownloadStringTaskAsync(uri);
                using (ct.Register(webClient.CancelAsync))
                {
                    return await resultContentTask.ConfigureAwait(false);
                }                
            }
        }

        private WebClient CreateWebClient(Uri uri, NetworkCredential credentials)
        {
            WebClient client = null;
            // If any setup step throws, the try/finally disposes the half-built client; nulling
            // client before returning hands ownership to the caller's using block.
            try
            {
                client = new WebClient();
                client.Credentials = credentials;
                RemoveProxyIfLinkLocal(uri, client);
                AddUserAgentHeader(client);
                var result = client;
                client = null;
                return result;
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
            // Hosts starting with 169.254 are IPv4 link-local addresses, so the request bypasses
            // the proxy; the match is textual and ordinal.
            if (uri.Host.StartsWith(LinkLocalPrefix, StringComparison.Ordinal))
            {
                client.Proxy = null;
            }
        }

        private void AddUserAgentHeader(WebClient client)
        {
            // The value is name/version, so a name "App" and version "1.2" give "App/1.2".
            client.Headers.Add(HttpRequestHeader.UserAgent, productNameSetting.Value + ProductNameVersionDelimiter + productVersion.Value);    
        }
    }
}
