using System.Threading;
using System.Threading.Tasks;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface ISender
    {
        /// <summary>
        /// Sends over the UDP client it is given, using searchOptions.
        /// </summary>
        Task StartAsync(IUdpClientWrapper udpClient, SearchOption searchOptions, CancellationToken ct);
    }
}
