// Stand-in for the maker's library Telvonex.Vapix: sends one HTTP request to a device with its credentials and turns a failure into the Vapix exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix
{
    /// <summary>
    /// The transport of the Vapix clients. It uses HttpWebRequest because the callers read a failed request's
    /// <see cref="WebException"/> and its <see cref="HttpWebResponse"/> (status 500, 400) from the Vapix exception's
    /// inner exception. HTTP 401 becomes <see cref="InvalidCredentialsException"/> (<see cref="DigestNotSupportedException"/>
    /// when digest is required and the device does not offer it), no answer <see cref="NoContactException"/>, a
    /// malformed answer <see cref="VapixProtocolException"/> and any other failure <see cref="VapixException"/>.
    /// </summary>
    internal static class VapixHttp
    {
        public const string CgiRoot = "/vapix-cgi/";

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private static readonly Regex RealmSerialNumber = new Regex("realm=\"[^\"_]*_([0-9A-Za-z]+)\"", RegexOptions.IgnoreCase);

        public static Task<VapixResponse> GetAsync(VapixDevice device, string path, IEnumerable<KeyValuePair<string, string>> query, CancellationToken ct)
        {
            return SendAsync(device, path, query, null, null, ct);
        }

        /// <summary>Posts <paramref name="content"/> (of <paramref name="contentType"/>) to the device.</summary>
        public static Task<VapixResponse> PostAsync(VapixDevice device, string path, IEnumerable<KeyValuePair<string, string>> query,
            byte[] content, string contentType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(content, nameof(content));
            return SendAsync(device, path, query, content, contentType, ct);
        }

        private static async Task<VapixResponse> SendAsync(VapixDevice device, string path, IEnumerable<KeyValuePair<string, string>> query,
            byte[] content, string contentType, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            ct.ThrowIfCancellationRequested();

            var uri = new UriBuilder(Uri.UriSchemeHttp, device.Address, device.Port, path)
            {
                Query = string.Join("&", query.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty)))
            }.Uri;
            var digestOnly = device.SecurityMode == VapixSecurityMode.HttpDigest || SecurityConfiguration.RequireDigestAuthentication;
#pragma warning disable SYSLIB0014 // HttpWebRequest: see the class comment.
            var request = WebRequest.CreateHttp(uri);
#pragma warning restore SYSLIB0014
            request.Proxy = device.Proxy;
            request.Timeout = (int)Timeout.TotalMilliseconds;
            SetCredentials(request, device, uri, digestOnly);

            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct))
            using (timeout.Token.Register(request.Abort))
            {
                timeout.CancelAfter(Timeout);
                try
                {
                    if (content != null)
                    {
                        request.Method = "POST";
                        request.ContentType = contentType;
                        using (var body = await request.GetRequestStreamAsync().ConfigureAwait(false))
                        {
                            await body.WriteAsync(content, 0, content.Length, timeout.Token).ConfigureAwait(false);
                        }
                    }

                    using (var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                    using (var stream = response.GetResponseStream())
                    {
                        var body = new MemoryStream();
                        await stream.CopyToAsync(body, timeout.Token).ConfigureAwait(false);
                        return new VapixResponse(response.ContentType, body.ToArray());
                    }
                }
                catch (Exception e) when (ct.IsCancellationRequested && (e is WebException || e is IOException || e is OperationCanceledException))
                {
                    throw new OperationCanceledException("The request to " + device + " was canceled.", e, ct);
                }
                catch (WebException e)
                {
                    throw Translate(e, device, uri, digestOnly, timeout.IsCancellationRequested);
                }
                catch (Exception e) when (e is IOException || e is OperationCanceledException)
                {
                    throw new NoContactException("No answer from " + device + ": " + e.Message, e);
                }
            }
        }

        public static async Task<string> GetTextAsync(VapixDevice device, string path, IEnumerable<KeyValuePair<string, string>> query, CancellationToken ct)
        {
            return (await GetAsync(device, path, query, ct).ConfigureAwait(false)).Text;
        }

        public static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private static void SetCredentials(HttpWebRequest request, VapixDevice device, Uri uri, bool digestOnly)
        {
            var credentials = device.Credentials;
            if (credentials == null)
            {
                return;
            }

            if (digestOnly)
            {
                var cache = new CredentialCache();
                cache.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)), "Digest", credentials);
                request.Credentials = cache;
            }
            else if (device.SecurityMode == VapixSecurityMode.Plain)
            {
                request.Headers[HttpRequestHeader.Authorization] =
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.UserName + ":" + credentials.Password));
            }
            else
            {
                // Answers the device's challenge: digest when it offers digest, else basic.
                request.Credentials = credentials;
            }
        }

        private static VapixException Translate(WebException e, VapixDevice device, Uri uri, bool digestOnly, bool timedOut)
        {
            var response = e.Response as HttpWebResponse;
            if (e.Status == WebExceptionStatus.ProtocolError && response != null)
            {
                if (response.StatusCode != HttpStatusCode.Unauthorized)
                {
                    return new VapixException(device + " answered " + (int)response.StatusCode + " " + response.StatusDescription + " to " + uri.AbsolutePath, e);
                }

                var challenges = response.Headers.GetValues("WWW-Authenticate") ?? new string[0];
                if (digestOnly && !challenges.Any(challenge => challenge.StartsWith("Digest", StringComparison.OrdinalIgnoreCase)))
                {
                    return new DigestNotSupportedException(device + " does not offer digest authentication.", e);
                }

                var serialNumber = challenges.Select(challenge => RealmSerialNumber.Match(challenge))
                    .Where(match => match.Success).Select(match => match.Groups[1].Value.ToUpperInvariant()).FirstOrDefault();
                var userName = device.Credentials != null ? device.Credentials.UserName : string.Empty;
                return new InvalidCredentialsException(device + " did not accept the credentials of '" + userName + "'.", serialNumber, e);
            }

            if (timedOut)
            {
                return new HttpTimeoutException("No answer from " + device + " within " + Timeout.TotalSeconds + " s.", e);
            }

            switch (e.Status)
            {
                case WebExceptionStatus.ServerProtocolViolation:
                case WebExceptionStatus.MessageLengthLimitExceeded:
                    return new VapixProtocolException(device + " sent a malformed answer: " + e.Message, e);
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure:
                case WebExceptionStatus.RequestProhibitedByProxy:
                    return new VapixException("The request to " + device + " failed: " + e.Message, e);
                default:
                    return new NoContactException("No answer from " + device + ": " + e.Message, e);
            }
        }
    }

    /// <summary>A device's answer: its content type and body.</summary>
    internal sealed class VapixResponse
    {
        public VapixResponse(string contentType, byte[] body)
        {
            ContentType = contentType ?? string.Empty;
            Body = body;
        }

        public string ContentType { get; private set; }

        public byte[] Body { get; private set; }

        public string Text
        {
            get
            {
                var charset = ContentType.Split(';').Select(part => part.Trim())
                    .Where(part => part.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
                    .Select(part => part.Substring(8).Trim('"')).FirstOrDefault();
                try
                {
                    return (charset != null ? Encoding.GetEncoding(charset) : Encoding.UTF8).GetString(Body);
                }
                catch (ArgumentException e)
                {
                    throw new VapixProtocolException("Unknown character set '" + charset + "' in the answer.", e);
                }
            }
        }

        /// <summary>The non-empty lines of the text.</summary>
        public IList<string> Lines
        {
            get { return Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }
}
