/*
 * Runs SSDP discovery for one local IP address with two receivers at once. A unicast receiver
 * bound to that address sends the searches and gets direct replies. A multicast receiver listens
 * on the SSDP port for announcements. Both report through the same callback, and the search ends
 * when both tasks end.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using global::Common.Net;
    using Discovery.Private;

    internal class SearchAgent : ISearchAgent
    {
        private readonly Func<IPEndPoint, IPAddress, IReceiver> receiverProvider;
        private readonly IDiscoveryOptionsSettings discoveryOptions;

        public SearchAgent(Func<IPEndPoint, IPAddress, IReceiver> receiverProvider, IDiscoveryOptionsSettings discoveryOptions)
        {
            Parameter.RequiresNotNull(receiverProvider, "receiverProvider");

            this.receiverProvider = receiverProvider;
            this.discoveryOptions = discoveryOptions;
        }

        public async Task SearchAsync(IPAddress address, Action<UdpResponse> reportUdpResponseAction, SearchOption searchOptions, CancellationToken ct)
        {
            Log.Info("Starting SSDP discovery for local IP address {0}", address);

            // Port 0 lets the system pick a free port, and the null multicast address makes this
            // the receiver that sends searches.
            var unicastReceiver = this.receiverProvider(new IPEndPoint(address, 0), null);
            var multicastEndpoint = SsdpConstants.SsdpMulticastEndpoint(this.discoveryOptions);
            // Bound to any address on the configured SSDP port. It is created even when it will
            // not be started.
            var multicastReceiver = this.receiverProvider(new IPEndPoint(IPAddress.Any, multicastEndpoint.Port), multicastEndpoint.Address);

            var unicastTask = unicastReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, searchOptions, ct);
            // A search sent to one device's own address (not a multicast group) has no announcements to listen for.
            var multicastTask = IsMulticast(multicastEndpoint.Address) ? multicastReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, searchOptions, ct) : Task.CompletedTask;
            await Task.WhenAll(unicastTask, multicastTask);

            Log.Info("SSDP discovery finished for local IP address {0}", address);
        }

        private static bool IsMulticast(IPAddress address)
        {
            // IPv4 multicast addresses have 1110 as their top four bits. A first byte of 239 gives
            // 0xEF & 0xF0 = 0xE0, which is true, while 192 gives 0xC0, which is false.
            return (address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        }
    }
}
