/*
 * Internal asynchronous contract: every method takes a Uri, a NetworkCredential and a
 * CancellationToken and yields a string; the upload methods also send string content.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Net
{
    internal interface IBasicAuthenticationHttpTaskClient
    {
        Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, CancellationToken cancellationToken);

        /// <summary>
        /// Same as the overload above, plus an explicit content type for the uploaded string.
        /// </summary>
        Task<string> UploadStringAsync(Uri uri, NetworkCredential credentials, string contentData, string contentType, CancellationToken cancellationToken);

        Task<string> DownloadStringAsync(Uri uri, NetworkCredential credentials, CancellationToken cancellationToken);
    }
}
