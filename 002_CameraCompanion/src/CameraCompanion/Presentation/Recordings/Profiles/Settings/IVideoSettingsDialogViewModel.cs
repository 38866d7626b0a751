/*
 * Dialog view model contract for video settings: multistreaming support, state and visibility, the
 * show/hide settings tooltip, and the resulting high and low profiles.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System.Windows;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Media.StreamProfiles;

    internal interface IVideoSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsMultistreamingEnabled { get; }

        bool IsMultistreamingSupported { get; }

        string ShowHideSettingsTooltip { get; }

        Visibility MultistreamingVisibility { get; }

        StreamProfile GetNewHighStreamProfile();

        StreamProfile GetNewLowStreamProfile();
    }
}
