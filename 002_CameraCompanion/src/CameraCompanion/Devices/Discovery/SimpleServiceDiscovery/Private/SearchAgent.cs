namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using global::Common.Net;

    internal class SearchAgent : ISearchAgent
    {
        private readonly Func<IPEndPoint, IPAddress, IReceiver> receiverProvider;

        public SearchAgent(Func<IPEndPoint, IPAddress, IReceiver> receiverProvider)
        {
            Parameter.RequiresNotNull(receiverProvider, "receiverProvider");

            this.receiverProvider = receiverProvider;
        }

        public async Task SearchAsync(IPAddress address, Action<UdpResponse> reportUdpResponseAction, SearchOption searchOptions, CancellationToken ct)
        {
            Log.Info("Starting SSDP discovery for local IP address {0}", address);

            var unicastReceiver = this.receiverProvider(new IPEndPoint(address, 0), null);
            var multicastEndpoint = SsdpConstants.SsdpMulticastEndpoint();
            var multicastReceiver = this.receiverProvider(new IPEndPoint(IPAddress.Any, multicastEndpoint.Port), multicastEndpoint.Address);

            var unicastTask = unicastReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, searchOptions, ct);
            var multicastTask = multicastReceiver.StartAnnouncementRequestAsync(reportUdpResponseAction, searchOptions, ct);
            await Task.WhenAll(unicastTask, multicastTask);

            Log.Info("SSDP discovery finished for local IP address {0}", address);
        }
    }
}
