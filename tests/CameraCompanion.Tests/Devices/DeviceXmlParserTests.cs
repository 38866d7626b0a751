/*
 * Checks that DeviceXmlParser turns a UPnP device description into a device, and that text that is
 * not well-formed XML fails with SsdpException.
 */
using System;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class DeviceXmlParserTests
    {
        /// <summary>
        /// The address the description was fetched from; the parser stores it on the device as
        /// given.
        /// </summary>
        private static readonly Uri Source = new Uri("http://127.0.0.1:8081/description.xml");

        [Fact]
        public void DescriptionGivesTheDeviceWithItsSerialNumberInUpperCase()
        {
            const string Xml = @"<?xml version=""1.0""?>
<root xmlns=""urn:schemas-upnp-org:device-1-0"">
  <specVersion><major>1</major><minor>0</minor></specVersion>
  <device>
    <deviceType>urn:schemas-upnp-org:device:Basic:1</deviceType>
    <friendlyName>Entrance</friendlyName>
    <manufacturer>Telvonex</manufacturer>
    <modelName>TX-D200</modelName>
    <serialNumber>00408c1a2b3c</serialNumber>
    <UDN>uuid:cam-1</UDN>
    <presentationURL>http://127.0.0.1:8081/</presentationURL>
  </device>
</root>";

            var device = new DeviceXmlParser().GetDevice(Xml, Source);

            // The serial number is upper-cased, while the other values come over as written:
            // friendlyName as Name, UDN as UniqueDeviceName and presentationURL as Address.
            Assert.Equal("00408C1A2B3C", device.SerialNumber);
            Assert.Equal("TX-D200", device.ModelName);
            Assert.Equal("Entrance", device.Name);
            Assert.Equal("uuid:cam-1", device.UniqueDeviceName);
            Assert.Equal("http://127.0.0.1:8081/", device.Address);
            // The description has no URLBase element, and AddressBase comes out empty, not null.
            Assert.Equal(string.Empty, device.AddressBase);
            Assert.Equal(Source, device.DeviceDescriptionAddress);
        }

        [Fact]
        public void DescriptionThatIsNoXmlFailsWithSsdpException()
        {
            // An unclosed element has to surface as SsdpException, not as the XML reader's own
            // exception type.
            Assert.Throws<SsdpException>(() => new DeviceXmlParser().GetDevice("<root><device>", Source));
        }
    }
}
