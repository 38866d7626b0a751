// Stand-in for a network device's web server: the HTTP requests it reads and the answers it writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>An HTTP request as read from a connection: method, path, query, headers and body.</summary>
    internal sealed class HttpRequest
    {
        public string Method { get; private set; }

        /// <summary>The request target as sent (path and query).</summary>
        public string Target { get; private set; }

        public string Path { get; private set; }

        /// <summary>The query's name/value pairs, decoded, in the order sent.</summary>
        public IList<KeyValuePair<string, string>> Query { get; private set; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public byte[] Body { get; private set; }

        /// <summary>
        /// Any request without "Connection: close" is kept alive here, HTTP/1.0 requests included,
        /// whereas HTTP/1.0 connections close after each answer by default.
        /// </summary>
        public bool KeepAlive => !string.Equals(Header("Connection"), "close", StringComparison.OrdinalIgnoreCase);

        public string Header(string name)
        {
            return Headers.TryGetValue(name, out var value) ? value : null;
        }

        public string QueryValue(string name)
        {
            return Query.Where(pair => string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase)).Select(pair => pair.Value).FirstOrDefault();
        }

        /// <summary>Reads the next request of a connection, or null when the client has closed it.</summary>
        public static async Task<HttpRequest> ReadAsync(Stream stream, RequestBuffer buffer, CancellationToken ct)
        {
            int headEnd;
            while ((headEnd = buffer.IndexOfHeadEnd()) < 0)
            {
                if (buffer.Count > 64 * 1024 || !await buffer.FillAsync(stream, ct))
                {
                    return null;
                }
            }

            var lines = Encoding.Latin1.GetString(buffer.Take(headEnd + 4)).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            if (requestLine.Length != 3)
            {
                return null;
            }

            var request = new HttpRequest { Method = requestLine[0], Target = requestLine[1] };
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                {
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }

            var question = request.Target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(question < 0 ? request.Target : request.Target.Substring(0, question));
            request.Query = question < 0 ? new List<KeyValuePair<string, string>>() : ParseQuery(request.Target.Substring(question + 1));

            int length;
            // Only a Content-Length body is read here. A chunked request body, which an HTTP/1.1
            // server has to accept, stays in the buffer and is then parsed as the next request.
            int.TryParse(request.Header("Content-Length"), out length);
            if (length > 0 && string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                await stream.WriteAsync(goOn, 0, goOn.Length, ct);
            }

            while (buffer.Count < length)
            {
                if (!await buffer.FillAsync(stream, ct))
                {
                    return null;
                }
            }

            request.Body = buffer.Take(length);
            return request;
        }

        public static IList<KeyValuePair<string, string>> ParseQuery(string query)
        {
            return query.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(part =>
                {
                    var equals = part.IndexOf('=');
                    var name = equals < 0 ? part : part.Substring(0, equals);
                    var value = equals < 0 ? string.Empty : part.Substring(equals + 1);
                    return new KeyValuePair<string, string>(Decode(name), Decode(value));
                })
                .ToList();
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }

    /// <summary>The bytes read from a connection and not yet taken by a request.</summary>
    internal sealed class RequestBuffer
    {
        private byte[] bytes = new byte[8192];

        public int Count { get; private set; }

        public int IndexOfHeadEnd()
        {
            for (var i = 0; i + 3 < Count; i++)
            {
                if (bytes[i] == '\r' && bytes[i + 1] == '\n' && bytes[i + 2] == '\r' && bytes[i + 3] == '\n')
                {
                    return i;
                }
            }

            return -1;
        }

        public async Task<bool> FillAsync(Stream stream, CancellationToken ct)
        {
            if (Count == bytes.Length)
            {
                Array.Resize(ref bytes, bytes.Length * 2);
            }

            var read = await stream.ReadAsync(bytes.AsMemory(Count), ct);
            Count += read;
            return read > 0;
        }

        public byte[] Take(int count)
        {
            var taken = bytes.AsSpan(0, count).ToArray();
            Array.Copy(bytes, count, bytes, 0, Count - count);
            Count -= count;
            return taken;
        }
    }

    /// <summary>An HTTP response to write: status, content type, extra headers and body.</summary>
    internal sealed class HttpResponse
    {
        public HttpResponse(int status, string reason, string contentType, byte[] body)
        {
            Status = status;
            Reason = reason;
            ContentType = contentType;
            Body = body;
        }

        public int Status { get; }

        public string Reason { get; }

        public string ContentType { get; }

        public byte[] Body { get; }

        public IList<KeyValuePair<string, string>> Headers { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>A body written as it comes (a video stream) until it ends or the client leaves; then the connection closes.</summary>
        public Func<Stream, CancellationToken, Task> StreamedBody { get; set; }

        public static HttpResponse Text(string text, int status = 200, string reason = "OK", string contentType = "text/plain")
        {
            return new HttpResponse(status, reason, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        public static HttpResponse NotFound()
        {
            return Text("Not Found\r\n", 404, "Not Found");
        }

        public static HttpResponse BadRequest(string message)
        {
            return Text(message + "\r\n", 400, "Bad Request");
        }

        public async Task WriteAsync(Stream stream, bool keepAlive, CancellationToken ct)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Reason).Append("\r\n");
            head.Append("Server: Telvonex device stand-in\r\n");
            head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            if (StreamedBody == null)
            {
                head.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            }

            head.Append("Connection: ").Append(keepAlive && StreamedBody == null ? "keep-alive" : "close").Append("\r\n");
            foreach (var header in Headers)
            {
                head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }

            head.Append("\r\n");
            var headBytes = Encoding.ASCII.GetBytes(head.ToString());
            await stream.WriteAsync(headBytes, 0, headBytes.Length, ct);
            await stream.WriteAsync(Body, 0, Body.Length, ct);
            if (StreamedBody != null)
            {
                await StreamedBody(stream, ct);
            }
        }
    }
}
