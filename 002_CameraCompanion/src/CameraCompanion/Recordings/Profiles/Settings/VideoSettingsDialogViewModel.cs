/*
 * Hosts the video settings dialog. It builds the split-video, profile-settings and multistreaming
 * child view models and hands out the new stream profiles taken from the profile-settings child.
 * The order of construction matters, because the video ids from the split-video model feed the
 * profile-settings parameters. Changing IsHidingSettings announces every property as changed, so
 * derived values such as the tooltip refresh.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System;
    using System.Windows;
    using Telvonex.Core.Contracts;
    using CameraCompanion.Cameras;
    using CameraCompanion.Components.ConsistentDialogs;
    using CameraCompanion.Components.ApplicationWindow;
    using CameraCompanion.Components.Configuration.Cameras.VideoSettings;

    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
    using global::Common.Help;

    internal class VideoSettingsDialogViewModel : ConsistentDialogViewModelBase, IVideoSettingsDialogViewModel
    {
        private readonly IProfileSettingsControlViewModel profileSettingsControlViewModel;

        public IMultistreamingControlViewModel MultistreamingControlViewModel { get; private set; }

        public ISplitVideoControlViewModel SplitVideoControlViewModel { get; private set; }

        public IProfileSettingsControlViewModel ProfileSettingsControlViewModel
        {
            get { return profileSettingsControlViewModel; }
        }

        /// <summary>
        /// Reads through to the multistreaming child, which the constructor creates last.
        /// </summary>
        public bool IsMultistreamingEnabled
        {
            get { return MultistreamingControlViewModel.IsMultistreamingEnabled; }
        }

        public bool IsMultistreamingSupported
        {
            get { return Get<bool>("IsMultistreamingSupported"); }
            private set { Set(value, "IsMultistreamingSupported"); }
        }

        public bool IsHidingSettings
        {
            get { return Get<bool>("IsHidingSettings"); }
            set
            {
                // Announcing all properties also refreshes ShowHideSettingsTooltip, which derives
                // from this value and is not raised separately.
                Set(value, "IsHidingSettings");
                NotifyAllPropertiesChanged();
            }
        }

        public string ShowHideSettingsTooltip
        {
            get { return IsHidingSettings ? Resources.VideoSettingsDialog_ShowSettings : Resources.VideoSettingsDialog_HideSettings; }
        }

        public Visibility MultistreamingVisibility
        {
            // Collapsed removes the multistreaming controls from the layout instead of just hiding
            // them.
            get { return IsMultistreamingSupported ? Visibility.Visible : Visibility.Collapsed; }
        }

        public VideoSettingsDialogViewModel(
            VideoSettingsDialogParameters videoSettingsDialogParameters,
            IHelpService helpService,
            IScreenParameters screenParameters,
            IVideoSettingsDialogSettings videoDialogSettings,
            Func<ProfileSettingsControlViewModelParameters, IProfileSettingsControlViewModel> provider,
            Func<Camera, ISplitVideoControlViewModel> splitVideoControlViewModelProvider,
            Func<MultistreamingControlViewModelParameters, IMultistreamingControlViewModel> multProvider)
            : base(videoDialogSettings, screenParameters, helpService, HelpId.CameraSettingsDialog)
        {
            Parameter.RequiresNotNull(videoSettingsDialogParameters, "videoSettingsDialogParameters");

            // Created first, because GetHighVideoId and GetLowVideoId supply the video ids for the
            // profile-settings parameters below.
            SplitVideoControlViewModel = splitVideoControlViewModelProvider(videoSettingsDialogParameters.Camera);
            IsMultistreamingSupported = videoSettingsDialogParameters.IsMultistreamingSupported;

            var parameters = new ProfileSettingsControlViewModelParameters(
                videoSettingsDialogParameters.LowStreamProfile,
                videoSettingsDialogParameters.HighStreamProfile,
                videoSettingsDialogParameters.SupportedResolutions,
                SplitVideoControlViewModel.GetHighVideoId(),
                SplitVideoControlViewModel.GetLowVideoId(),
                videoSettingsDialogParameters.IsMultistreamingEnabled);
            profileSettingsControlViewModel = provider(parameters);

            // The multistreaming child receives the original enabled flag and the high profile's
            // resolution from the dialog parameters, not the current selection.
            MultistreamingControlViewModel = multProvider(new MultistreamingControlViewModelParameters(videoSettingsDialogParameters.IsMultistreamingEnabled,
                    videoSettingsDialogParameters.HighStreamProfile.VideoResolution));
        }

        /// <summary>
        /// Delegates to the child, so the result reflects whatever is selected at the moment of the
        /// call.
        /// </summary>
        public StreamProfile GetNewHighStreamProfile()
        {
            return profileSettingsControlViewModel.GetNewHighStreamProfile();
        }

        public StreamProfile GetNewLowStreamProfile()
        {
            return profileSettingsControlViewModel.GetNewLowStreamProfile();
        }
    }
}
