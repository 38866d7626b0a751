/*
 * Performs string GET and POST requests through the injected IHttpTaskClient, bounding each
 * request by a timeout combined with the caller's token. The overloads without credentials
 * validate their arguments and forward null credentials to the fuller overload. Each full overload
 * builds a timer source, links it with the caller's token, and passes the linked token to the
 * client. If the timer fires first, the cancellation becomes a WebException. If the caller
 * cancelled, the OperationCanceledException passes through unchanged.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace Common.Net
{
    internal class WebTaskClient : IWebTaskClient
    {
        private readonly IHttpTaskClient httpClient;
        /// <summary>
        /// Applied whenever a caller passes null for httpTimeout.
        /// </summary>
        private static readonly TimeSpan HttpTimeout = TimeSpan.FromSeconds(15);

        public WebTaskClient(IHttpTaskClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<string> PostStringAsync(Uri uri, string contentData, CancellationToken ct,
            TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Parameter.RequiresNotNullOrWhiteSpace(contentData, "contentData");

            // Forwards null credentials. The callee repeats the argument checks, so the result is
            // the same either way.
            return await PostStringAsync(uri, contentData, null, ct, httpTimeout);
        }

        public async Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials,
            CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Parameter.RequiresNotNullOrWhiteSpace(contentData, "contentData");

            // Both sources are disposed only after the awaited upload finishes, so the timer stays
            // live for the whole request.
            using (var cancellationSource = CreateHttpTimeoutCancellationSource(httpTimeout))
            using (var ctSource = CreateLinkedTokenSource(cancellationSource.Token, ct))
            {
                try
                {
                    // The full request body is written to the debug log as-is.
                    Log.Debug("POST {0}, content: {1}", uri, contentData);
                    return await httpClient.UploadStringAsync(uri, credentials, contentData, ctSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    // Reached only when the caller's token is not cancelled, so the cancellation
                    // came from the timer. For example, with the default, a request still running
                    // after 15 seconds ends here. Any other exception from the client propagates
                    // unchanged.
                    throw new WebException("Timeout when connecting to: " + uri);
                }
            }
        }

        public async Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, string contentType, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            Parameter.RequiresNotNullOrWhiteSpace(contentData, "contentData");

            using (var cancellationSource = CreateHttpTimeoutCancellationSource(httpTimeout))
            using (var ctSource = CreateLinkedTokenSource(cancellationSource.Token, ct))
            {
                try
                {
                    Log.Debug("POST {0}, content: {1}, type: {2}", uri, contentData, contentType);
                    // Uses the same timeout and linking as the overload without a content type;
                    // only the client call differs.
                    return await httpClient.UploadStringAsync(uri, credentials, contentData, contentType, ctSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    throw new WebException("Timeout when connecting to: " + uri);
                }
            }
        }

        public async Task<string> GetStringAsync(Uri uri, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");
            // Forwards null credentials, the same way the POST overload does.
            return await GetStringAsync(uri, null, ct, httpTimeout);
        }

        public async Task<string> GetStringAsync(Uri uri, NetworkCredential credentials,  CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            Parameter.RequiresNotNull(uri, "uri");

            using (var cancellationSource = CreateHttpTimeoutCancellationSource(httpTimeout))
            using (var ctSource = CreateLinkedTokenSource(cancellationSource.Token, ct))
            {
                try
                {
                    Log.Debug("GET {0}", uri);
                    return await httpClient.DownloadStringAsync(uri, credentials, ctSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    throw new WebException("Timeout when connecting to: " + uri);
                }
            }
        }

        private static CancellationTokenSource CreateHttpTimeoutCancellationSource(TimeSpan? httpTimeout)
        {
            var cancellationSource = new CancellationTokenSource();

            try
            {
                // CancelAfter may throw for an out-of-range timeout, such as a negative value
                // other than -1 ms. In that case the finally block disposes the new source.
                cancellationSource.CancelAfter(httpTimeout ?? HttpTimeout);

                var returnValue = cancellationSource;
                // Clearing the local hands ownership to the caller, so the finally block disposes
                // the source only when CancelAfter threw.
                cancellationSource = null;

                return returnValue;
            }
            finally
            {
                if (cancellationSource != null)
                {
                    cancellationSource.Dispose();
                }
            }
        }

        private static CancellationTokenSource CreateLinkedTokenSource(CancellationToken ct, CancellationToken cts)
        {
            // The linked source cancels as soon as either token is cancelled; the order of the two
            // tokens does not matter.
            return CancellationTokenSource.CreateLinkedTokenSource(ct, cts);
        }
    }

}
