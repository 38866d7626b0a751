/*
 * Minimal contract for a video settings summary: an async edit command and a refresh from a camera
 * configuration.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Configuration.ConfigurationTasks;

    internal interface IVideoSettingsViewModel
    {
        RelayCommandAsync EditCommand { get; }

        void Update(CameraConfiguration cameraConfiguration);
    }
}
