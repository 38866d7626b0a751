namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Telvonex.Core.Contracts;

    internal class SsdpPacket
    {
        /// <summary>
        /// The indexer and TryGetValue always upper-case names, so stored keys are upper case.
        /// </summary>
        private readonly Dictionary<string, string> ssdpHeaders = new Dictionary<string, string>();

        // The end of a line indicated by in a http communication.
        private const string HttpEndOfLine = "\r\n";

        // The headers value is delimited by a space after ":" for HTTP.
        private const string HeaderNameAndValueSeparator = ": ";

        // Message/ First line for request type M-SEARCH.
        // The asterisk is used to indicate the application/ those not concerned with the URI context.
        private const string RequestMethodMSearch = "M-SEARCH * HTTP/1.1";

        internal SsdpPacket(string packetStartLine)
        {
            Parameter.RequiresNotNull(packetStartLine, nameof(packetStartLine));

            PacketStartLine = packetStartLine;
        }

        internal IPEndPoint DestinationIPEndPoint { get; private set; }

        private string PacketStartLine { get; set; }

        internal string this[string headerName]
        {
            // Indexer also used by UnitTest.
            get
            {
                // Throws KeyNotFoundException for a missing header. Use TryGetValue for optional
                // headers.
                return ssdpHeaders[headerName.ToUpperInvariant()];
            }
            set
            {
                ssdpHeaders[headerName.ToUpperInvariant()] = value;
            }
        }

        internal bool TryGetValue(string headerName, out string value)
        {
            return ssdpHeaders.TryGetValue(headerName.ToUpperInvariant(), out value);
        }

        internal bool HasAllHeaders(IEnumerable<string> headers)
        {
            // Unlike the indexer, names are compared exactly as given.
            return headers.All(header => ssdpHeaders.ContainsKey(header));
        }

        internal byte[] ConvertToBytePacket()
        {
            // Output is "M-SEARCH * HTTP/1.1\r\n", then one "NAME: value\r\n" line per header,
            // then an empty CRLF line.
            var rawPacket = new StringBuilder(PacketStartLine + HttpEndOfLine);
            foreach (var header in ssdpHeaders.Keys)
            {
                var headerValue = ssdpHeaders[header];
                rawPacket.Append(header + HeaderNameAndValueSeparator + headerValue + HttpEndOfLine);
            }

            // Packet ends with a CRLF
            rawPacket.Append(HttpEndOfLine);

            return SsdpConstants.SsdpEncoding.GetBytes(rawPacket.ToString());
        }

        internal static SsdpPacket CreateSearchPacket(TimeSpan maxTime, string searchTarget, IPEndPoint destination)
        {
            // Zero is allowed and gives an MX value of "0".
            Parameter.Requires(maxTime >= TimeSpan.Zero, "maxTime cannot be less than zero.");

            var packet = new SsdpPacket(RequestMethodMSearch);
            // Set before HOST, because HOST is built from this endpoint.
            packet.DestinationIPEndPoint = destination;

            // Set the standard headers to be included in a m-search request.
            // The only mandatory header is HOST, MA, MX and ST.
            // The "ssdp:discover" extension must be present for each SSDP request.
            packet[SsdpHeaders.Host] = packet.DestinationIPEndPoint.ToString();
            packet[SsdpHeaders.SearchTarget] = searchTarget;
            packet[SsdpHeaders.MandatoryExtension] = SsdpHeaders.SsdpDiscoverExtension;
            // Invariant culture keeps the decimal point, so 1.5 seconds becomes "1.5" and never
            // "1,5".
            packet[SsdpHeaders.MaxResponseTime] = maxTime.TotalSeconds.ToString(CultureInfo.InvariantCulture);

            return packet;
        }
    }
}
