using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface ISearchAgent
    {
        /// <summary>
        /// Searches for one address, passing each UDP response to the callback.
        /// </summary>
        Task SearchAsync(IPAddress address, Action<UdpResponse> reportUdpResponseAction, SearchOption searchOptions, CancellationToken ct);
    }
}
