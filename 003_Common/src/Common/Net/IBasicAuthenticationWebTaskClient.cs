/*
 * Public asynchronous contract for posting string content to, or getting a string from, a Uri,
 * with optional credentials, content type and timeout.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Net
{
    public interface IBasicAuthenticationWebTaskClient
    {
        /// <summary>
        /// In every overload httpTimeout is optional and defaults to null, and it comes after the
        /// CancellationToken. Within each method name, the overloads differ only in whether
        /// credentials and a content type are passed.
        /// </summary>
        Task<string> PostStringAsync(Uri uri, string contentData, CancellationToken ct, TimeSpan? httpTimeout = null);

        Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null);

        Task<string> PostStringAsync(Uri uri, string contentData, NetworkCredential credentials, string contentType, CancellationToken ct, TimeSpan? httpTimeout = null);

        Task<string> GetStringAsync(Uri uri, CancellationToken ct, TimeSpan? httpTimeout = null);

        Task<string> GetStringAsync(Uri uri, NetworkCredential credentials, CancellationToken ct, TimeSpan? httpTimeout = null);
    }
}
