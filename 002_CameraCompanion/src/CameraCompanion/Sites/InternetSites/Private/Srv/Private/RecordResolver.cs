/*
 * Turns a prebuilt SRV query into an IP endpoint by racing it over TCP and UDP against each DNS
 * server the network helper reports. All requests share one linked token that also expires after a
 * timeout. The first reply that yields a usable address and port wins; the remaining requests are
 * then canceled and awaited. If every request ends without a usable record, or none was started,
 * the failed result is returned.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using global::Common.Net;
    using JetBrains.Annotations;

    /// <summary>
    ///     Resolves SRV record.
    /// </summary>
    internal class RecordResolver : IRecordResolver
    {
        /// <summary>
        /// In milliseconds, so the whole race is canceled after 10 seconds even if the caller's
        /// token never fires.
        /// </summary>
        private const int ResolveTimeout = 10000;
        private const string EmptyAddress = "0.0.0.0";
        private readonly INetworkHelper networkHelper;
        private readonly ITcpRequestService tcpRequestService;
        private readonly IUdpRequestService udpRequestService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RecordResolver" /> class.
        /// </summary>
        /// <param name="networkHelper"> Network helper. </param>
        /// <param name="tcpRequestService"> Tcp requestService. </param>
        /// <param name="udpRequestService"> Udp requestService. </param>
        public RecordResolver(INetworkHelper networkHelper, ITcpRequestService tcpRequestService, IUdpRequestService udpRequestService)
        {
            this.networkHelper = networkHelper;
            this.tcpRequestService = tcpRequestService;
            this.udpRequestService = udpRequestService;
        }

        /// <summary>
        ///     Resolves SRV related requests.
        /// </summary>
        /// <param name="srvRequest"> SRV request. </param>
        /// <param name="ct"> Cancellation token. </param>
        /// <returns> SRV record result. </returns>
        public async Task<SrvRecordResult> ResolveSrvRecordAsync([NotNull] Request srvRequest, CancellationToken ct)
        {
            Parameter.RequiresNotNull(srvRequest);

            Log.Info("Start resolve SRV request.");
            var dnses = this.networkHelper.GetComputerDnsServers();
            // Linked to the caller's token, so the caller, the timeout or a winning reply below
            // can each cancel every outstanding request.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(ResolveTimeout);
            var requestTasks = new System.Collections.Generic.List<Task<SrvRecord>>();
            // Two servers give four tasks; with no servers the list stays empty and the method
            // falls straight through to the failed result.
            foreach (var dns in dnses)
            {
                requestTasks.Add(this.tcpRequestService.MakeSrvRecordRequestAsync(srvRequest, dns, cts.Token));
                requestTasks.Add(this.udpRequestService.MakeSrvRecordRequestAsync(srvRequest, dns, cts.Token));
            }

            while (requestTasks.Any())
            {
                var completedTask = await Task.WhenAny(requestTasks);
                requestTasks.Remove(completedTask);
                var ipEndPoint = ParseAddress(completedTask.Result);
                if (ipEndPoint != null)
                {
                    cts.Cancel();
                    // Awaited after canceling so no request is still using its socket when the
                    // result is returned; the request services turn cancellation into a null
                    // record rather than an exception.
                    await Task.WhenAll(requestTasks);
#pragma warning disable CC0005 // Overload this method to use a default value for parameter 'replaceIfExists'
                    Log.Info("Successfully resolved {0}:{1}", ipEndPoint.Address, ipEndPoint.Port);
#pragma warning restore CC0005 // Overload this method to use a default value for parameter 'replaceIfExists'
                    return new SrvRecordResult(ipEndPoint);
                }
            }

            Log.Warn("Failed to resolve SRV record.");
            return SrvRecordResult.Failed;
        }

        private static System.Net.IPEndPoint ParseAddress([CanBeNull]SrvRecord result)
        {
            if (result?.Answer == null)
            {
                return null;
            }

            var additional = result.AdditionalEntries.FirstOrDefault(a => a.Domain == result.Answer.Target);
            if (additional == null)
            {
                return null;
            }

            var address = additional.Address;
            if (result.Answer.Port == 0 || address.ToString() == EmptyAddress)
            {
                Log.Info("Not able to parse result. Port or address is invalid.");
                return null;
            }

            return new System.Net.IPEndPoint(address, result.Answer.Port);
        }
    }
}
