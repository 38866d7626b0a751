namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System.Net;
    using System.Text;

    internal static class SsdpConstants
    {
        #region Scope defined packet settings

        // The UDP multicast address for SSDP.
        private static readonly IPAddress SsdpMulticastAddress = IPAddress.Parse("239.255.255.250");

        private const int DefaultPort = 1900;

        // Standard endpoint constructed with the scope specific settings.
        internal static IPEndPoint SsdpMulticastEndpoint()
        {
            return new IPEndPoint(SsdpMulticastAddress, DefaultPort);
        }

        // Encoding used for the raw packet, should be utf-8.
        internal static readonly Encoding SsdpEncoding = Encoding.UTF8;

        #endregion
    }
}
