// Stand-in for the maker's library Telvonex.Vapix: the LED light of a camera.
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.LightControl
{
    public interface ILightControlClient
    {
        /// <summary>Sets the light's intensity (0..100) and turns it on.</summary>
        Task TurnLightOnAsync(VapixDevice device, int lightLevel, CancellationToken ct);

        Task TurnLightOffAsync(VapixDevice device, CancellationToken ct);

        Task<bool> GetIsLightOnAsync(VapixDevice device, CancellationToken ct);
    }
}
