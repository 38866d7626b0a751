/*
 * Checks whether the ACAP on a camera is already configured, as a cancellable yes or no.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAcapConfigurationCheckService
    {
        Task<bool> IsAcapConfiguredAsync(Camera camera, CancellationToken ct);
    }
}
