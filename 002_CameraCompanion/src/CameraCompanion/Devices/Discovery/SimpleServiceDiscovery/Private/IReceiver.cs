using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Net;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface IReceiver
    {
        /// <summary>
        /// Hands each received UDP response to the callback; ct cancels the request.
        /// </summary>
        Task StartAnnouncementRequestAsync(Action<UdpResponse> reportUdpResponseAction, SearchOption searchOptions, CancellationToken ct);
    }
}
