/*
 * ACAP install, configure, combined install-and-configure, and password-taking reinstall
 * operations, each taking a cancellation token and returning a RemoteAccessInstallationResult.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapInstallService
    {
        Task<RemoteAccessInstallationResult> InstallConfigureAcapAsync(Camera camera, CancellationToken ct);

        Task<RemoteAccessInstallationResult> InstallAcapAsync(Camera camera, CancellationToken ct);

        Task<RemoteAccessInstallationResult> ConfigureAcapAsync(Camera camera, CancellationToken ct);

        Task<RemoteAccessInstallationResult> ReinstallAcapAsync(Camera camera, string password, CancellationToken ct);
    }
}
