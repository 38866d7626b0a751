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
        }

        [XmlElement("Filter")]
        public string Filter { get; set; }
    }
}
