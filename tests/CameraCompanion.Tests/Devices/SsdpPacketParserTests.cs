/*
 * Checks which SSDP packets ParseSearchResponsePacket accepts: a 200 OK search response or a
 * NOTIFY announcement with a LOCATION header, read into headers that can be looked up by name.
 * Anything else gives null.
 */
using System.Text;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class SsdpPacketParserTests
    {
        private const string Location = "http://127.0.0.1:8081/description.xml";

        [Theory]
        [InlineData("HTTP/1.1 200 OK")]
        [InlineData("NOTIFY * HTTP/1.1")]
        public void SearchResponseAndAnnouncementAreReadWithTheirHeaders(string startLine)
        {
            // Header names are sent in mixed case and looked up in other cases below, and the USN
            // value has spaces around it that the parsed value lacks.
            var packet = Parse(startLine + "\r\nLocation: " + Location + "\r\nUSN:  uuid:cam-1::upnp:rootdevice \r\n\r\n");

            Assert.Equal(Location, packet["LOCATION"]);
            Assert.Equal("uuid:cam-1::upnp:rootdevice", packet["usn"]);
        }

        [Theory]
        [InlineData("M-SEARCH * HTTP/1.1\r\nLOCATION: " + Location + "\r\n")]
        [InlineData("HTTP/1.1 404 Not Found\r\nLOCATION: " + Location + "\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\n")]
        [InlineData("HTTP/1.1 200 OK\r\nLOCATION: " + Location + "\r\nno header here\r\n")]
        [InlineData("HTTP/1.1 200 OK")]
        public void PacketThatIsNoUsableResponseIsDropped(string text)
        {
            // A search request, a non-200 status, a missing LOCATION, a line without a colon and a
            // start line alone are each dropped.
            Assert.Null(Parse(text));
        }

        private static SsdpPacket Parse(string text)
        {
            return new SsdpPacketParser().ParseSearchResponsePacket(Encoding.UTF8.GetBytes(text));
        }
    }
}
