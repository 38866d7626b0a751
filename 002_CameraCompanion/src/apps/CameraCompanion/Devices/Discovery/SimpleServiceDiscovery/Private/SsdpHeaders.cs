namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System.Collections.Generic;

    /// <summary>
    /// Names are upper case to match the upper-cased keys stored by SsdpPacket.
    /// </summary>
    internal static class SsdpHeaders
    {
        // Packet headers used to tell devices where to post their response.
        internal const string Location = "LOCATION";

        // Strings that may be included in both requests and responses.
        internal const string CacheControl = "CACHE-CONTROL";
        internal const string Date = "DATE";
        internal const string Extension = "EXT";
        internal const string ServerNameAndVersion = "SERVER";
        internal const string UniqueServiceName = "USN";

        // Strings mainly used in requests.
        internal const string Host = "HOST";
        internal const string MandatoryExtension = "MAN";
        internal const string MaxResponseTime = "MX";
        internal const string SearchTarget = "ST";
        internal const string NotificationTarget = "NT";
        /// <summary>
        /// The quotes are part of the value sent in the MAN header.
        /// </summary>
        internal const string SsdpDiscoverExtension = "\"ssdp:discover\"";

        // The required headers to be considered a valid ssdp response.
        internal static IEnumerable<string> RequiredResponsePacketHeader { get { return RequiredResponsePacketHeaders; } }
        /// <summary>
        /// HasAllHeaders does not upper-case its input, so entries here must already be upper case.
        /// </summary>
        private static readonly IEnumerable<string> RequiredResponsePacketHeaders = new[]
        {
            Location
        };
    }
}
