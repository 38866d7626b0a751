using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings
{
    /// <summary>
    /// The model for the video settings control.
    /// </summary>
    public interface IVideoSettingsViewModel
    {
        /// <summary>
        /// Gets the edit command.
        /// </summary>
        RelayCommandAsync EditCommand { get; }

        /// <summary>
        /// Updates the view model with the information from the camera configuration.
        /// </summary>
        /// <param name="cameraConfiguration">The camera configuration to display.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
