// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Common.Net): resolves a device's host name to an IP address
// through the system's name resolution.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Common.Net
{
    public interface IDnsAddressResolver
    {
        Task<string> ResolveIPAddressAsync(string hostName);
    }

    public class DnsAddressResolver : IDnsAddressResolver
    {
        public async Task<string> ResolveIPAddressAsync(string hostName)
        {
            IPAddress[] addresses;
            try
            {
                addresses = await Dns.GetHostAddressesAsync(hostName);
            }
            catch (SocketException e)
            {
                throw new DnsAddressResolveException("Could not resolve " + hostName, e);
            }
            catch (ArgumentException e)
            {
                throw new DnsAddressResolveException("Could not resolve " + hostName, e);
            }

            var address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            if (address == null)
            {
                throw new DnsAddressResolveException("No address for " + hostName, null);
            }

            return address.ToString();
        }
    }

    public class DnsAddressResolveException : Exception
    {
        public DnsAddressResolveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
