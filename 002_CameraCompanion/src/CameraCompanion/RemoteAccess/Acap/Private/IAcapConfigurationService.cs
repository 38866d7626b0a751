/*
 * Runs remote access setup for a camera and reports a RemoteAccessInstallationResult.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAcapConfigurationService
    {
        Task<RemoteAccessInstallationResult> SetupRemoteAccessAsync(Camera camera, CancellationToken ct);
    }
}
