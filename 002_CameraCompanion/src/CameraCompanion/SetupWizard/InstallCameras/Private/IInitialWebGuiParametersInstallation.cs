/*
 * Sets the initial WebGui parameters on one InstallCamera, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading.Tasks;

    internal interface IInitialWebGuiParametersInstallation
    {
        Task SetParametersAsync(InstallCamera installCamera);
    }
}
