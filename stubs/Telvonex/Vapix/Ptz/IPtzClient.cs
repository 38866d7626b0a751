// Stand-in for the maker's library Telvonex.Vapix: the PTZ control of a video source.
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Ptz
{
    public interface IPtzClient
    {
        Task<PtzCapabilities> GetPtzCapabilitiesAsync(VapixVideoSource videoSource, CancellationToken ct);
    }
}
