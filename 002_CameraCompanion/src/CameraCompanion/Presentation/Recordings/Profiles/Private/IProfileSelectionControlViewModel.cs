/*
 * Contract for the profile picker view model: the high and low stream profiles, the selected
 * profile with its resolution and frame rate as text, and an async command that opens the video
 * settings dialog.
 */
namespace CameraCompanion.Recordings.Profiles.Private
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Recordings.Profiles.Settings;

    internal interface IProfileSelectionControlViewModel : IViewModelBase
    {
        RelayCommandAsync OpenVideoQualitySettingsDialogCommand { get; }

        StreamProfileInfo SelectedStreamProfile { get; }

        string Resolution { get; }

        string FrameRate { get; }

        StreamProfileInfo HighStreamProfile { get; }

        StreamProfileInfo LowStreamProfile { get; }

        IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; }
    }
}
