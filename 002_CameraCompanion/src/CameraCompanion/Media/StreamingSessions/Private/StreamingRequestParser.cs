/*
 * Turns an incoming HTTP request into a StreamingRequest. ParseAsync reads the request head
 * through a caller-supplied read delegate, wraps reader failures, and passes the HttpRequest to
 * Parse. Parse accepts only GET. It takes the first path segment as a Guid and reads an optional
 * position query parameter given in ticks. Every rejection surfaces as StreamingRequestException,
 * while unknown query parameters are only logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming.DataStreaming;
using Telvonex.MediaStreaming.Protocols.Http;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class StreamingRequestParser : IStreamingRequestParser
    {
        private const string PositionMarker = "position=";
        private readonly IHttpRequestReader httpRequestReader;

        public StreamingRequestParser(IHttpRequestReader httpRequestReader)
        {
            this.httpRequestReader = httpRequestReader;
        }

        public async Task<StreamingRequest> ParseAsync(ReadDataAsync readDataAsync, CancellationToken ct)
        {
            HttpRequest httpRequest;
            try
            {
                httpRequest = await httpRequestReader.ReadRequestExcludingBodyAsync(readDataAsync, ct); 
            }
            catch (HttpException e)
            {
                // The two reader exception types are wrapped so callers catch a single type.
                // Exceptions of other types pass through unchanged.
                throw new StreamingRequestException("Incorrect HTTP request.", e);
            }
            catch (DataStreamingException e)
            {
                throw new StreamingRequestException("End of source stream reached.", e);
            }

            return Parse(httpRequest);
        }

        public StreamingRequest Parse(HttpRequest httpRequest)
        {
            Parameter.RequiresNotNull(httpRequest, "parameter");
            ThrowIfInvalidHttpMethod(httpRequest);
            Log.Debug("Streaming requested using URI {0}", httpRequest.Uri);

            // Uri.Segments and Uri.Query are only available on absolute URIs. A relative target
            // such as /<guid>?position=1 is therefore resolved against a placeholder host, and
            // only its path and query are used.
            var uri = httpRequest.Uri.IsAbsoluteUri ? httpRequest.Uri : new Uri(new Uri("http://localhost"), httpRequest.Uri);
            // Segments[0] is always "/", so index 1 is the first path segment. Segments keep their
            // trailing slash: "/<guid>" parses, but "/<guid>/more" yields "<guid>/", which fails
            // below.
            var actualIdentifier = uri.Segments[1];

            Guid identifier;
            if (!Guid.TryParse(actualIdentifier, out identifier))
            {
                throw new StreamingRequestException("Incorrect identifier: " + actualIdentifier);
            }

            return uri.Query.Length == 0 ? new StreamingRequest(identifier) : ParseWithQuery(uri, identifier);
        }

        private static void ThrowIfInvalidHttpMethod(HttpRequest httpRequest)
        {
            if (httpRequest.Method != HttpMethod.Get)
            {
                throw new StreamingRequestException(string.Format(CultureInfo.InvariantCulture, "Invalid HTTP method in request: {0}", httpRequest));
            }
        }

        private static StreamingRequest ParseWithQuery(Uri absoluteUri, Guid identifier)
        {
            // Query includes the leading '?', which Substring drops. For example,
            // "?position=10&x=1" splits into "position=10" and "x=1".
            var queryParts = absoluteUri.Query.Substring(1).Split('&');
            // A part matches only if it starts with the marker, compared case-sensitively.
            // "Position=10" does not match.
            var positionParts = queryParts.Where(part => part.IndexOf(PositionMarker, StringComparison.Ordinal) == 0);
            TimeSpan? position = null;
            if (positionParts.Any())
            {
                // When position appears more than once, only the first occurrence is used. The
                // other occurrences are not warned about either, because Except removes them
                // below.
                position = GetPosition(positionParts.First());
            }
            WarnAboutUnrecognizedQueryParts(queryParts, positionParts);
            return new StreamingRequest(identifier, position);
        }

        private static TimeSpan GetPosition(string positionPart)
        {
            // The value is a tick count, at 10,000,000 ticks per second, so "position=50000000"
            // gives 5 seconds. An empty value fails to parse and throws, while a negative number
            // gives a negative TimeSpan.
            var position = positionPart.Substring(PositionMarker.Length);
            long ticksPosition;
            if (long.TryParse(position, out ticksPosition))
            {
                return TimeSpan.FromTicks(ticksPosition);
            }
            throw new StreamingRequestException(string.Format(CultureInfo.InvariantCulture, "Invalid position: {0}", position));
        }

        private static void WarnAboutUnrecognizedQueryParts(IEnumerable<string> queryParts, IEnumerable<string> positionParts)
        {
            // Except also drops duplicates, so an unknown part that is repeated is logged once.
            foreach (var unrecognizedQueryPart in queryParts.Except(positionParts))
            {
                Log.Warn("Unrecognized query part: {0}", unrecognizedQueryPart);
            }
        }
    }
}
