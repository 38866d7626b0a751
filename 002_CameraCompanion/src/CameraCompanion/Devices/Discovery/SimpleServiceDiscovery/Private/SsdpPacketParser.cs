/*
 * Turns a received UDP datagram into an SsdpPacket. The bytes are decoded and split into lines.
 * The first line must be a search-response or NOTIFY start line, and every later line must be a
 * name:value header. A malformed packet, or one lacking a required header, yields null rather than
 * an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal class SsdpPacketParser : ISsdpPacketParser
    {
        private static readonly Regex HeaderValueRegex = new Regex(@"(.*?):(.*)", RegexOptions.Compiled);
        private const string OKSearchResponse = "HTTP/1.1 200 OK";
        private const string NotifyMessage = "NOTIFY * HTTP/1.1";
        private static readonly char[] LineEndings = { '\r', '\n' };

        public SsdpPacket ParseSearchResponsePacket(byte[] udpPacket)
        {
            Parameter.RequiresNotNull(udpPacket, "udpPacket");
            return ParsePacket(SsdpConstants.SsdpEncoding.GetString(udpPacket),
                new[] { OKSearchResponse, NotifyMessage }, SsdpHeaders.RequiredResponsePacketHeader);
        }

        private static SsdpPacket ParsePacket(string rawPacket, IEnumerable<string> acceptedPacketStartLines, IEnumerable<string> requiredHeaders)
        {
            SsdpPacket packetSections = ParsePacket(rawPacket, acceptedPacketStartLines);

            if (packetSections == null)
            {
                return null;
            }

            return packetSections.HasAllHeaders(requiredHeaders) ? packetSections : null;
        }

        private static SsdpPacket ParsePacket(string rawPacket, IEnumerable<string> acceptedStartLines)
        {
            // Splitting on both CR and LF, with empty entries removed, accepts CRLF or bare LF
            // endings and drops blank lines.
            var lines = rawPacket.Split(LineEndings, System.StringSplitOptions.RemoveEmptyEntries);

            // The start line is compared ignoring case. A start line with no headers is rejected.
            if (lines.Length < 2 || !acceptedStartLines.Contains(s => string.Compare(s, lines[0], System.StringComparison.OrdinalIgnoreCase) == 0))
            {
                return null;
            }

            var packet = new SsdpPacket(lines[0]);

            for (var i = 1; i < lines.Length; i++)
            {
                var match = HeaderValueRegex.Match(lines[i]);

                // A single line without a colon rejects the whole packet.
                if (!match.Success)
                {
                    return null;
                }

                var header = match.Groups[1].Value.Trim();
                var value = match.Groups[2].Value.Trim();
                packet[header] = value;
            }

            return packet;
        }
    }
}
