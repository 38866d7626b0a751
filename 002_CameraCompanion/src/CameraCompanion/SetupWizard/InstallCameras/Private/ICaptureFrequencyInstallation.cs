/*
 * Applies the capture frequency setup step to one InstallCamera, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading.Tasks;

    internal interface ICaptureFrequencyInstallation
    {
        Task InstallCaptureFrequencyAsync(InstallCamera camera);
    }
}
