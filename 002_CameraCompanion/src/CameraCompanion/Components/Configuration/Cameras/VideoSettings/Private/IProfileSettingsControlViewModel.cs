using System.ComponentModel;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Cameras.RecordingProfiles;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    /// <summary>
    /// The model for the control holding the high and low stream profile settings. Each side has
    /// its own resolution collection, selected resolution and frame rate view model.
    /// GetNewHighStreamProfile and GetNewLowStreamProfile each return a StreamProfile for one side.
    /// IVideoSettingsDialogViewModel declares methods with the same names and return type.
    /// </summary>
    internal interface IProfileSettingsControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the collection of high resolution strings.
        /// </summary>
        SelectableCollection<IResolutionViewModel> HighResolutions { get; }

        /// <summary>
        /// Gets the collection of low resolution strings.
        /// </summary>
        SelectableCollection<IResolutionViewModel> LowResolutions { get; }

        /// <summary>
        /// Gets the frame rate view model for the high settings.
        /// </summary>
        IFrameRateViewModel HighFrameRateViewModel { get; }

        /// <summary>
        /// Gets the frame rate view model for the low settings.
        /// </summary>
        IFrameRateViewModel LowFrameRateViewModel { get; }

        /// <summary>
        /// Gets the selected high resolution view model.
        /// </summary>
        IResolutionViewModel SelectedHighResolution { get; }

        /// <summary>
        /// Gets the selected low resolution view model.
        /// </summary>
        IResolutionViewModel SelectedLowResolution { get; }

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
