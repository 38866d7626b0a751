/*
 * Contract for editing the high and low streams side by side: each stream has a selectable
 * resolution list, a current resolution and its own frame rate view model.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate;

    internal interface IProfileSettingsControlViewModel : IViewModelBase
    {
        SelectableCollection<IResolutionViewModel> HighResolutions { get; }

        SelectableCollection<IResolutionViewModel> LowResolutions { get; }

        IFrameRateViewModel HighFrameRateViewModel { get; }

        IFrameRateViewModel LowFrameRateViewModel { get; }

        IResolutionViewModel SelectedHighResolution { get; }

        IResolutionViewModel SelectedLowResolution { get; }

        /// <summary>
        /// Returns a StreamProfile for the high stream from the current settings;
        /// GetNewLowStreamProfile below does the same for the low stream.
        /// </summary>
        StreamProfile GetNewHighStreamProfile();

        StreamProfile GetNewLowStreamProfile();
    }
}
