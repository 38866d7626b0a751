/*
 * Wraps an injected basic-authentication HTTP client so that each GET and POST is checked for a
 * non-null URI, logged at debug level and run under a deadline. The overloads without credentials
 * pass null credentials to the fuller ones. Each public method hands WithTimeoutAsync a lambda
 * that takes a cancellation token. WithTimeoutAsync supplies a token that fires on either the
 * caller's cancellation or the timeout, and turns only the timeout into a WebException.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace Common.Net
{
    /// <summary>
    /// Sends HTTP requests with basic authentication and the product's user agent, each within a timeout (15 s unless given).
    /// A request that times out fails with a <see cref="WebException"/>, as one that gets no answer.
    /// </summary>
    internal class BasicAuthenticationWebTaskClient : IBasicAuthenticationWebTaskClient
    {
        /// <summary>
        /// Used only when the caller passes no timeout; a given timeout replaces it rather than
        /// adding to it.
        /// </summary>
        private static readonly TimeSpan HttpTimeout = TimeSpan.FromSeconds(15);

        private readonly IBasicAuthenticationHttpTaskClient httpClient;

        public BasicAuthenticationWebTaskClient(IBasicAuthenticationHttpTaskClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public Task<string> PostStringAsync(Uri uri, string contentData, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            // Same request with null credentials, and the caller's timeout passed through
            // unchanged.
            return PostStringAsync(uri, contentData, null, ct, httpTimeout);
        }

        public Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Log.Debug("POST {0}, content: {1}", uri, contentData);
            return WithTimeoutAsync(uri, token => httpClient.UploadStringAsync(uri, credentials, contentData, token), ct, httpTimeout);
        }

        public Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, string contentType, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Log.Debug("POST {0}, content: {1}, type: {2}", uri, contentData, contentType);
            return WithTimeoutAsync(uri, token => httpClient.UploadStringAsync(uri, credentials, contentData, contentType, token), ct, httpTimeout);
        }

        public Task<string> GetStringAsync(Uri uri, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            return GetStringAsync(uri, null, ct, httpTimeout);
        }

        public Task<string> GetStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Log.Debug("GET {0}", uri);
            return WithTimeoutAsync(uri, token => httpClient.DownloadStringAsync(uri, credentials, token), ct, httpTimeout);
        }

        private static async Task<string> WithTimeoutAsync(Uri uri, Func<CancellationToken, Task<string>> request, CancellationToken ct, TimeSpan? httpTimeout)
        {
            // The timer starts when the source is built, so the deadline covers the whole request.
            // With no timeout given, a request still running after 15 s has its linked token
            // cancelled. The using blocks dispose both sources when the request ends, which stops
            // the timer.
            using (var timeoutSource = new CancellationTokenSource(httpTimeout ?? HttpTimeout))
            using (var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutSource.Token, ct))
            {
                try
                {
                    // ConfigureAwait(false) lets the continuation run without returning to the
                    // caller's synchronization context.
                    return await request(linkedSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    // The filter lets a cancellation the caller asked for escape as
                    // OperationCanceledException. Any other cancellation, which here can only come
                    // from the timeout source, is reported as this WebException. If both fire, ct
                    // is already cancelled, so the caller's cancellation is what propagates.
                    throw new WebException("Timeout when connecting to: " + uri);
                }
            }
        }
    }
}
