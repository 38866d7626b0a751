namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System.Net;
    using System.Text;
    using Discovery.Private;

    internal static class SsdpConstants
    {
        #region Scope defined packet settings

        // Standard endpoint constructed with the scope specific settings.
        internal static IPEndPoint SsdpMulticastEndpoint(IDiscoveryOptionsSettings discoveryOptions)
        {
            return IPEndPoint.Parse(discoveryOptions.Value.SsdpAddress);
        }

        // Encoding used for the raw packet, should be utf-8.
        internal static readonly Encoding SsdpEncoding = Encoding.UTF8;

        #endregion
    }
}
