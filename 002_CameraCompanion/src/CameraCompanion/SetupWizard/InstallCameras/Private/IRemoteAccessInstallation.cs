/*
 * Installs remote access on one camera with the given password; the work can be cancelled through
 * the token.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IRemoteAccessInstallation
    {
        Task InstallRemoteAccessAsync(InstallCamera device, string password, CancellationToken ct);
    }
}
