/*
 * Contract, declared in System.Net, that enumerates the local IPv4 addresses.
 */
using System.Collections.Generic;

namespace System.Net
{
    public interface IIPAddressHelper
    {
        IEnumerable<IPAddress> LocalIpv4Addresses();
    }
}
