namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Contracts;
    using JetBrains.Annotations;

    /// <summary>
    ///     Service which handles SRV record request over UDP.
    /// </summary>
    internal class UdpRequestService : IUdpRequestService
    {
        /// <summary>
        /// Returns null instead of throwing on cancellation or streaming failure, so one failed UDP
        /// attempt never ends the race in RecordResolver.
        /// </summary>
        private readonly IUdpTaskClient udpTaskClient;
        private readonly IRecordDataReader recordDataReader;

        /// <summary>
        ///     Initializes a new instance of the <see cref="UdpRequestService" /> class.
        /// </summary>
        /// <param name="udpTaskClient"> Udp task client.  </param>
        /// <param name="recordDataReader"> Record data reader. </param>
        public UdpRequestService(IUdpTaskClient udpTaskClient, IRecordDataReader recordDataReader)
        {
            this.udpTaskClient = udpTaskClient;
            this.recordDataReader = recordDataReader;
        }

        /// <summary>
        ///     Makes the SRV record request.
        /// </summary>
        /// <param name="request"> Request.  </param>
        /// <param name="hostName"> Host name.  </param>
        /// <param name="ct"> Cancellation token. </param>
        /// <returns> Resulting SRV Record. </returns>
        public async Task<SrvRecord> MakeSrvRecordRequestAsync(
            [NotNull]Request request,
            [NotNull]string hostName,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(request);
            // hostName is the DNS server address that the UDP client sends to.
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            try
            {
                var data = await this.udpTaskClient.WriteAndReadAsync(hostName, request.RequestData, ct);
                // Exceptions thrown by ParseData are not caught here and stay in the returned
                // task.
                return this.recordDataReader.ParseData(data);
            }
            catch (OperationCanceledException)
            {
                // Expected when another request wins and RecordResolver cancels the rest, or when
                // the shared timeout expires.
                Log.Info("SRV record request over UDP was canceled.");
                return null;
            }
            catch (DataStreamingException ex)
            {
#pragma warning disable CC0057 // Unused parameters
                // Logged as a warning and treated as no result, so the other servers and
                // transports still get their chance.
                Log.Warn("SRV record request resulted in streaming exception: {0}.", ex);
#pragma warning restore CC0057 // Unused parameters
                return null;
            }
        }
    }
}
