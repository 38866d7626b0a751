/*
 * Checks connectivity to a camera; maxConnectionAttempts defaults to six when the caller leaves it
 * out.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapConnectionService
    {
        Task<bool> TestConnectivityAsync(Camera camera, CancellationToken ct, int maxConnectionAttempts = 6);
    }
}
