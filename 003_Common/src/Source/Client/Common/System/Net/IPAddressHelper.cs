using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Policy;

namespace System.Net
{
    /// <summary>
    /// Provides helper for retrieving IP addresses.
    /// </summary>
    public interface IIPAddressHelper
    {
        /// <summary>
        /// Gets the local IPv4 addresses.
        /// </summary>
        /// <returns>The IPv4 addressess.</returns>
        IEnumerable<IPAddress> LocalIpv4Addresses();
    }
}

namespace System.Net
{
    /// <summary>
    /// An implemetation of <see cref="IIPAddressHelper"/>.
    /// </summary>
    public class IPAddressHelper : IIPAddressHelper
    {
        /// <summary>
        /// Gets the local IPv4 address.
        /// </summary>
        /// <returns>The IPv4 addressess.</returns>
        public IEnumerable<IPAddress> LocalIpv4Addresses()
        {
            // Only IPv4 (InterNetwork) addresses are returned. The DNS lookup runs once per call,
            // while the filter is deferred until the result is enumerated.
            return Dns.GetHostAddresses(String.Empty).Where(c => c.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}
