using System;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface IDeviceXmlParser
    {
        /// <summary>
        /// Builds an SsdpDevice from description XML; sourceUri is where it came from.
        /// </summary>
        SsdpDevice GetDevice(string deviceDescriptionXml, Uri sourceUri);
    }
}
