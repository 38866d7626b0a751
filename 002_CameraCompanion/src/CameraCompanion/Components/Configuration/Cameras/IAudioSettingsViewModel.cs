using System.ComponentModel;
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the audio setting part of the camera settings.
    /// </summary>
    public interface IAudioSettingsViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets whether to allow the user to enable audio.
        /// </summary>
        bool CanEnableAudio { get; }

        /// <summary>
        /// Gets or sets whether to enable audio.
        /// </summary>
        bool IsAudioEnabled { get; set; }

        /// <summary>
        /// Gets whether to show the audio settings or not.
        /// </summary>
        Visibility AudioSettingsVisibility { get; }

        /// <summary>
        /// Gets the tool tip for the audio label.
        /// </summary>
        string AudioToolTip { get; }

        /// <summary>
        /// Updates the view model with the information from the camera.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the new recording settings for the camera.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}
