/*
 * Sends the web service host names to the ACAP over an open setup stream and checks that they were
 * accepted. ConfigureAsync builds one SetAddress request and writes it with IMessageWriter. It
 * then reads exactly one response with IMessageReader from the same stream. Read and write
 * failures reach the caller as whatever those two collaborators throw.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.WebService;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    /// <summary>
    /// Service for configuring addresses
    /// </summary>
    internal class AddressConfigurationService : IAddressConfigurationService
    {
        private const string HostNameSeparator = ";";
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;
        private readonly ITelvonexWebServiceHostsService telvonexWebServiceHostsService;

        public AddressConfigurationService(IMessageWriter writer, IMessageReader reader, ITelvonexWebServiceHostsService telvonexWebServiceHostsService)
        {
            this.writer = writer;
            this.reader = reader;
            this.telvonexWebServiceHostsService = telvonexWebServiceHostsService;
        }

        /// <summary>
        /// Asynchronously configures set up on the ACAP
        /// </summary>
        /// <param name="stream">Stream to write data to</param>
        /// <param name="ct">Token for cancellation</param>
        public async Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct)
        {
            // Hosts are joined with ";": hosts h1 and h2 give the message "h1;h2", a single host
            // gives no separator, and an empty host list gives an empty message.
            string hosts = string.Join(HostNameSeparator, this.telvonexWebServiceHostsService.GetTelvonexWebServiceHosts().Select(h => h.Host));

            var request = new SetupRequest(AcapRequestType.SetAddress, hosts);

            await this.writer.WriteAsync(request, stream, ct);

            var response = await this.reader.ReadAsync(stream, ct);

            // Any response code other than Success fails the configuration, and the response data
            // is not examined.
            if (response.ResponseCode != ResponseCode.Success)
            {
                throw new RemoteAccessSetupException("An error occured while configuring addresses on ACAP");
            }
        }
    }
}
