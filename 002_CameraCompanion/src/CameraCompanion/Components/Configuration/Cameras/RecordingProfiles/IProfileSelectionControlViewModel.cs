using System.ComponentModel;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// The model for the control selecting which stream profile to use.
    /// </summary>
    public interface IProfileSelectionControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to open the dialog to change resolution and frame rate.
        /// </summary>
        RelayCommandAsync OpenVideoQualitySettingsDialogCommand { get; }

        /// <summary>
        /// Gets the currently selected stream profile.
        /// </summary>
        StreamProfileInfo SelectedStreamProfile { get; }

        /// <summary>
        /// Gets the selected resolution.
        /// </summary>
        string Resolution { get; }

        /// <summary>
        /// Gets the selected frame rate.
        /// </summary>
        string FrameRate { get; }

        /// <summary>
        /// Gets the high stream profile.
        /// </summary>
        StreamProfileInfo HighStreamProfile { get; }

        /// <summary>
        /// Gets the low stream profile.
        /// </summary>
        StreamProfileInfo LowStreamProfile { get; }

        /// <summary>
        /// Gets the view model for the video settings dialog.
        /// </summary>
        IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; }
    }
}
