/*
 * Fetches a salt from the web salt service and sends its value to the ACAP as a SetSalt setup
 * request over the given stream. It then reads one response and requires ConfigurationReceived.
 * Nothing is written to the stream if fetching the salt fails. Both a failed fetch and any other
 * response code raise RemoteAccessSetupException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Cryptography;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal class SaltConfigurationService : ISaltConfigurationService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;
        private readonly ISaltService saltService;

        public SaltConfigurationService(IMessageWriter writer, IMessageReader reader, ISaltService saltService)
        {
            this.writer = writer;
            this.reader = reader;
            this.saltService = saltService;
        }

        public async Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct)
        {
            var salt = await GetSaltAsync(ct);
            var request = new SetupRequest(AcapRequestType.SetSalt, salt.Value);
            await writer.WriteAsync(request, stream, ct);

            // Exactly one response is read for the one request written, which keeps the
            // request/response pairs on the stream in step.
            var response = await reader.ReadAsync(stream, ct);
            if (response.ResponseCode != ResponseCode.ConfigurationReceived)
            {
                throw new RemoteAccessSetupException("An error occured while configuring salt on ACAP");
            }
        }

        private async Task<Salt> GetSaltAsync(CancellationToken ct)
        {
            try
            {
                return await saltService.GetSaltAsync(ct);
            }
            catch (Telvonex.Web.TelvonexWebException ex)
            {
                // Only web-service failures are wrapped; cancellation and other exceptions
                // propagate as they are.
                throw new RemoteAccessSetupException("Could not get salt from web service", ex);
            }
        }
    }
}
