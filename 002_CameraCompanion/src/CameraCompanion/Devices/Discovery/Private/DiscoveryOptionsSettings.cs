/*
 * XML-serialized discovery settings: an address filter pattern and the SSDP endpoint.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Devices.Discovery.Private
{
    [Serializable]
    [XmlRoot("DiscoveryOptionsSettings")]
    public class DiscoveryOptionsSettings
    {
        public DiscoveryOptionsSettings()
        {
            Filter = string.Empty;
            SsdpAddress = "239.255.255.250:1900";
        }

        [XmlElement("Filter")]
        public string Filter { get; set; }

        [XmlElement("SsdpAddress")]
        public string SsdpAddress { get; set; }
    }
}
