/*
 * Applies the DNS setup step to one InstallCamera, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading.Tasks;

    internal interface IDnsInstallation
    {
        Task InstallDnsAsync(InstallCamera camera);
    }
}
