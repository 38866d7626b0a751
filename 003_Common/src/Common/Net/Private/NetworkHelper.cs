/*
 * Collects the IPv4 DNS server addresses of the network interfaces that are up, as strings without
 * duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Common.Net.Private
{
    /// <summary>
    /// The DNS servers (IPv4) of the computer's network interfaces that are up.
    /// </summary>
    internal class NetworkHelper : INetworkHelper
    {
        public IList<string> GetComputerDnsServers()
        {
            // IPv6 DNS servers are dropped by the address-family filter. Distinct keeps a server
            // that two adapters share only once, at its first position.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up)
                .SelectMany(networkInterface => networkInterface.GetIPProperties().DnsAddresses)
                .Where(address => address.AddressFamily == AddressFamily.InterNetwork)
                .Select(address => address.ToString())
                .Distinct()
                .ToList();
        }
    }
}
