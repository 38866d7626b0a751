// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.TelvonexNS): registers a camera with the maker's dynamic DNS
// service, or removes it, through the camera (one request to the camera with its credentials).
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.TelvonexNS
{
    public interface ITelvonexNSClient
    {
        Task RegisterAsync(VapixDevice device, CancellationToken ct);

        Task UnregisterAsync(VapixDevice device, CancellationToken ct);
    }

    public class TelvonexNSClient : ITelvonexNSClient
    {
        private const string Path = VapixHttp.CgiRoot + "telvonexns.cgi";

        public Task RegisterAsync(VapixDevice device, CancellationToken ct)
        {
            return VapixHttp.GetTextAsync(device, Path, new[] { VapixHttp.Pair("action", "register") }, ct);
        }

        public Task UnregisterAsync(VapixDevice device, CancellationToken ct)
        {
            return VapixHttp.GetTextAsync(device, Path, new[] { VapixHttp.Pair("action", "unregister") }, ct);
        }
    }
}
