/*
 * Turns the LOCATION value of an SSDP response into an SsdpDevice by downloading the description
 * XML and handing it, together with the location URI, to the XML parser. Web failures are rethrown
 * as SsdpException, which the search client catches and logs per device.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using global::Common.Net;

    internal class SsdpDeviceFactory : ISsdpDeviceFactory
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IDeviceXmlParser deviceParser;

        public SsdpDeviceFactory(IBasicAuthenticationWebTaskClient webTaskClient, IDeviceXmlParser deviceParser)
        {
            this.deviceParser = deviceParser;
            this.webTaskClient = webTaskClient;
        }

        /// <summary>
        /// Contacts the device to ascertain it's XML.
        /// </summary>
        /// <param name="location">Uri representing the device's location.</param>
        public async Task<SsdpDevice> GetSsdpDeviceAsync(string location, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(location, nameof(location));
            try
            {
                // The same Uri is used for the download and passed to the parser, so the device's
                // description address comes from this location.
                var locationUri = new Uri(location);
                string deviceXml = await webTaskClient.GetStringAsync(locationUri, ct);
                return deviceParser.GetDevice(deviceXml, locationUri);
            }
            catch (WebException e)
            {
                // Only WebException is wrapped; other exceptions propagate unchanged.
                throw new SsdpException("Failed to download description document", e);
            }
        }
    }
}
