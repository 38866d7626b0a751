/*
 * Sends SSDP M-SEARCH requests from one UDP client to the multicast endpoint taken from the
 * discovery settings. The search target is the vendor BasicService type for the vendor-device
 * option, and "upnp:rootdevice" for any other option. One packet is built once and sent
 * repeatedly, with a pause after each send, so that devices that miss a datagram still answer.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using global::Common.Net;
    using Discovery.Private;

    internal class Sender : ISender
    {
        // Search for devices that support the Rootdevice service type target.
        private const string RootDeviceSearchTarget = "upnp:rootdevice";

        // Search for devices supporting BasicService variant 1
        private const string TelvonexBasicDeviceSearchTarget = "urn:telvonex-com:service:BasicService:1";

        /// <summary>
        /// With the defaults, six sends each followed by a 4-second delay make a run of about 24
        /// seconds.
        /// </summary>
        private const int DefaultDelayBetweenSearchPacketsInSeconds = 4;
        private const int SearchPacketsToSend = 6;

        private readonly TimeSpan delayBetweenSearchPackets;
        private readonly IDiscoveryOptionsSettings discoveryOptions;

        public Sender(IDiscoveryOptionsSettings discoveryOptions)
            : this(discoveryOptions, TimeSpan.FromSeconds(DefaultDelayBetweenSearchPacketsInSeconds))
        {
        }

        /// <summary>
        /// Sent as the MX header; 5 seconds is written as "5".
        /// </summary>
        private readonly TimeSpan maxSearchWaitTime = TimeSpan.FromSeconds(5);

        public Sender(IDiscoveryOptionsSettings discoveryOptions, TimeSpan delayBetweenSearchPackets)
        {
            this.discoveryOptions = discoveryOptions;
            this.delayBetweenSearchPackets = delayBetweenSearchPackets;
        }

        public async Task StartAsync(IUdpClientWrapper udpClient, SearchOption searchOptions, CancellationToken ct)
        {
            Parameter.RequiresNotNull(udpClient, nameof(udpClient));
            // Stops before the first send if cancellation has already been requested.
            ct.ThrowIfCancellationRequested();

            var iF = udpClient.LocalEndPoint;
            Log.Info("SSDP sender started on interface {0}", iF);

            string searchTarget = searchOptions == SearchOption.TelvonexDevices ? TelvonexBasicDeviceSearchTarget : RootDeviceSearchTarget;
            var packet = SsdpPacket.CreateSearchPacket(maxSearchWaitTime, searchTarget, SsdpConstants.SsdpMulticastEndpoint(discoveryOptions));
            var rawPacket = packet.ConvertToBytePacket();
            // The send itself does not take the token; cancellation is observed during the delay,
            // which throws OperationCanceledException to the caller.
            for (var i = 0; i < SearchPacketsToSend; i++)
            {
                await udpClient.SendAsync(rawPacket, rawPacket.Length, packet.DestinationIPEndPoint);

                await Task.Delay(delayBetweenSearchPackets, ct);
            }

            Log.Info("SSDP sender finished on interface {0}", iF);
        }
    }
}
