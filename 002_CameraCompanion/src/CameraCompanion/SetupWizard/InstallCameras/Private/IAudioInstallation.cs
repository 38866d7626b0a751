/*
 * Applies the audio setup step to one InstallCamera, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Threading.Tasks;

    internal interface IAudioInstallation
    {
        Task InstallAudioAsync(InstallCamera camera);
    }
}
