using System.ComponentModel;
using System.Windows;
using Telvonex.UI.Mvvm;
using Services.Components.Cameras;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings
{
    /// <summary>
    /// The model for the video settings dialog.
    /// </summary>
    public interface IVideoSettingsDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets whether multistreaming is enabled or not.
        /// </summary>
        bool IsMultistreamingEnabled { get; }

        /// <summary>
        /// Gets whether multistreaming is supported by the camera or not.
        /// </summary>
        bool IsMultistreamingSupported { get; }

        /// <summary>
        /// Gets the tool tip for the expander.
        /// </summary>
        string ShowHideSettingsTooltip { get; }

        /// <summary>
        /// Gets the visibility of the multistreaming header.
        /// </summary>
        Visibility MultistreamingVisibility { get; }

        /// <summary>
        /// Gets the new high stream profile.
        /// </summary>
        /// <returns>The high stream profile.</returns>
        StreamProfile GetNewHighStreamProfile();

        /// <summary>
        /// Gets the new low stream profile.
        /// </summary>
        /// <returns>The low stream profile.</returns>
        StreamProfile GetNewLowStreamProfile();
    }
}
