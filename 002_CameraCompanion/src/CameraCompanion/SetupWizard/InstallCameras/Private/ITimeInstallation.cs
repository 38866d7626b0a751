/*
 * Applies the time setup step to one InstallCamera, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading.Tasks;

    internal interface ITimeInstallation
    {
        Task InstallTimeAsync(InstallCamera camera);
    }
}
