/*
 * Entry point for SRV lookups: it checks the host name, has the request builder encode the query,
 * and hands that request to the resolver, returning whatever result the resolver produces.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using JetBrains.Annotations;

    internal class SrvRecordService : ISrvRecordService
    {
        private readonly IRequestBuilder requestBuilder;
        private readonly IRecordResolver recordResolver;

        public SrvRecordService(
            IRequestBuilder requestBuilder,
            IRecordResolver recordResolver)
        {
            this.requestBuilder = requestBuilder;
            this.recordResolver = recordResolver;
        }

        public async Task<SrvRecordResult> GetSrvRecordAsync(
            [NotNull]string hostName,
            CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            // Building is synchronous and takes no token, so cancellation only affects the network
            // part.
            var srvRequest = this.requestBuilder.GetSrvRequest(hostName);
            var srvRecordResult = await this.recordResolver.ResolveSrvRecordAsync(srvRequest, ct);
            return srvRecordResult;
        }
    }
}
