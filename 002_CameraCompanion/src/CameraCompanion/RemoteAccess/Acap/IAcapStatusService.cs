/*
 * Asynchronously queries the AcapStatus of a camera, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapStatusService
    {
        Task<AcapStatus> GetStatusAsync(Camera camera, CancellationToken ct);
    }
}
