/*
 * Contract that returns the computer's DNS servers as a list of strings.
 */
using System.Collections.Generic;

namespace Common.Net
{
    public interface INetworkHelper
    {
        IList<string> GetComputerDnsServers();
    }
}
