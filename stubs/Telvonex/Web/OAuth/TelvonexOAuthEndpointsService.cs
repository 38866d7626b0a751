// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.OAuth): the end points of the maker's OAuth sign-in service, under the first web-service host.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.WebService;

namespace Telvonex.Web.OAuth
{
    public interface ITelvonexOAuthEndpointsService
    {
        Task<Uri> GetTemporaryCredentialsEndpointAsync(CancellationToken ct = default(CancellationToken));

        Task<Uri> GetAuthorizeEndpointAsync(CancellationToken ct = default(CancellationToken));

        Task<Uri> GetTokenCredentialsEndpointAsync(CancellationToken ct = default(CancellationToken));
    }

    public class TelvonexOAuthEndpointsService : ITelvonexOAuthEndpointsService
    {
        internal const string TemporaryCredentialsPath = "OAuth/RequestToken";
        internal const string AuthorizePath = "OAuth/Authorize.html";
        internal const string TokenCredentialsPath = "OAuth/AccessToken";

        private readonly ITelvonexWebServiceHostsService hostsService;

        public TelvonexOAuthEndpointsService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<Uri> GetTemporaryCredentialsEndpointAsync(CancellationToken ct = default(CancellationToken))
        {
            return Task.FromResult(Endpoint(TemporaryCredentialsPath));
        }

        public Task<Uri> GetAuthorizeEndpointAsync(CancellationToken ct = default(CancellationToken))
        {
            return Task.FromResult(Endpoint(AuthorizePath));
        }

        public Task<Uri> GetTokenCredentialsEndpointAsync(CancellationToken ct = default(CancellationToken))
        {
            return Task.FromResult(Endpoint(TokenCredentialsPath));
        }

        private Uri Endpoint(string path)
        {
            var host = hostsService.GetTelvonexWebServiceHosts().Select(h => h.Host).FirstOrDefault(h => h != null && h.IsFile)
                       ?? hostsService.GetTelvonexWebServiceHosts().Select(h => h.Host).First();
            var baseAddress = host.AbsoluteUri.EndsWith("/", StringComparison.Ordinal) ? host : new Uri(host.AbsoluteUri + "/");
            return new Uri(baseAddress, path);
        }
    }
}
