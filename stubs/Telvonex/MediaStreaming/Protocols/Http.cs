// Stand-in for the maker's library Telvonex.MediaStreaming: the HTTP messages of a media server (request head reader, responses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.MediaStreaming.DataStreaming;

namespace Telvonex.MediaStreaming.Protocols.Http
{
    public enum HttpMethod
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Options,
    }

    public class HttpException : Exception
    {
        public HttpException(string message) : base(message)
        {
        }
    }

    public class HttpRequest
    {
        public HttpRequest(Uri uri, HttpMethod method)
        {
            Uri = uri;
            Method = method;
        }

        public Uri Uri { get; }

        public HttpMethod Method { get; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public override string ToString()
        {
            return Method.ToString().ToUpperInvariant() + " " + Uri;
        }
    }

    public class HttpResponse
    {
        public HttpResponse(int statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public int StatusCode { get; }

        public string ReasonPhrase { get; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public byte[] ToByteArray()
        {
            var head = new StringBuilder();
            head.Append(string.Format(CultureInfo.InvariantCulture, "HTTP/1.0 {0} {1}\r\n", StatusCode, ReasonPhrase));
            foreach (var header in Headers)
            {
                head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }

            head.Append("\r\n");
            return Encoding.ASCII.GetBytes(head.ToString());
        }
    }

    public interface IHttpRequestReader
    {
        Task<HttpRequest> ReadRequestExcludingBodyAsync(ReadDataAsync readDataAsync, CancellationToken ct);
    }

    // Reads a request's head (request line and headers) one byte at a time, so that nothing after it is taken.
    public class HttpRequestReader : IHttpRequestReader
    {
        private const int MaxHeadLength = 16 * 1024;

        public async Task<HttpRequest> ReadRequestExcludingBodyAsync(ReadDataAsync readDataAsync, CancellationToken ct)
        {
            var head = new List<byte>();
            while (!EndsWithBlankLine(head))
            {
                if (head.Count > MaxHeadLength)
                {
                    throw new HttpException("The request head is too long.");
                }

                head.AddRange(await readDataAsync(1, ct));
            }

            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines.Length > 0 ? lines[0].Split(' ') : new string[0];
            if (requestLine.Length != 3 || !requestLine[2].StartsWith("HTTP/", StringComparison.Ordinal))
            {
                throw new HttpException("Not an HTTP request line: " + (lines.Length > 0 ? lines[0] : string.Empty));
            }

            HttpMethod method;
            if (!Enum.TryParse(requestLine[0], true, out method) || requestLine[0] != requestLine[0].ToUpperInvariant())
            {
                throw new HttpException("Unknown HTTP method: " + requestLine[0]);
            }

            Uri uri;
            if (!Uri.TryCreate(requestLine[1], UriKind.RelativeOrAbsolute, out uri))
            {
                throw new HttpException("Unreadable request target: " + requestLine[1]);
            }

            var request = new HttpRequest(uri, method);
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    throw new HttpException("Unreadable header: " + line);
                }

                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            return request;
        }

        private static bool EndsWithBlankLine(List<byte> head)
        {
            var n = head.Count;
            return n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n';
        }
    }
}
