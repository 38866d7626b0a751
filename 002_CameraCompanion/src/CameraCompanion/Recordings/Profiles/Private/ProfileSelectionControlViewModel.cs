/*
 * Lets the user pick between a high and a low quality stream profile and edit both through a video
 * settings dialog. On construction it finds the default high and low profiles among the available
 * ones, wraps them with display names and selects one based on the currently used profile.
 * Toggling the selection flags replaces SelectedStreamProfile, whose change refreshes the frame
 * rate and resolution text. The command fetches dialog parameters behind a progress dialog, shows
 * the dialog, and on confirmation swaps in the new high and low profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings;

using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Profiles.Settings;

namespace CameraCompanion.Recordings.Profiles.Private
{
    internal class ProfileSelectionControlViewModel : ViewModelBase, IProfileSelectionControlViewModel
    {
        private readonly IViewService viewService;
        private readonly IVideoSettingsDialogService videoSettingsDialogService;
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly IProgressService progressService;
        private readonly RelayCommandAsync openVideoQualitySettingsDialogCommand;
        private readonly Camera camera;
        private readonly VapixCamera vapixCamera;
        private readonly IEnumerable<Resolution> resolutions;
        private readonly Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider;

        public ProfileSelectionControlViewModel(ProfileSelectionControlParameters parameters,
                                                Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider,
                                                IViewService viewService,
                                                IVideoSettingsDialogService videoSettingsDialogService,
                                                IStreamProfileSettingsService streamProfileSettingsService,
                                                IProgressService progressService)
        {
            this.provider = provider;
            this.viewService = viewService;
            this.videoSettingsDialogService = videoSettingsDialogService;
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.progressService = progressService;

            camera = parameters.Camera;
            // Converted once and reused for default profile name lookups, the settings service
            // call and failure logging.
            vapixCamera = parameters.Camera.ToVapixCamera(parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice);
            resolutions = parameters.Resolutions;

            openVideoQualitySettingsDialogCommand = new RelayCommandAsync(OpenVideoSettingsDialogAsync);

            // Must run before the next line, which reads HighStreamProfile.
            CreateProfiles(parameters.AvailableProfiles);

            // Uses a substring match: any selected profile whose name contains the high profile's
            // name counts as high, anything else selects low.
            IsHighProfileSelected = parameters.SelectedStreamProfile.Name.Contains(HighStreamProfile.Profile.Name);
        }

        public RelayCommandAsync OpenVideoQualitySettingsDialogCommand => openVideoQualitySettingsDialogCommand;

        public StreamProfileInfo HighStreamProfile { get; private set; }

        public StreamProfileInfo LowStreamProfile { get; private set; }

        public bool IsHighProfileSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);

                // Keeps SelectedStreamProfile in step with the flag on every assignment, including
                // the first one made by the constructor.
                SelectedStreamProfile = value ? HighStreamProfile : LowStreamProfile;
            }
        }

        public bool IsLowProfileSelected
        {
            get => !IsHighProfileSelected;

            // Routes through IsHighProfileSelected, so the getter always returns the inverse of
            // the high flag.
            set
            {
                IsHighProfileSelected = !value;
                Set(value);
            }
        }

        public StreamProfileInfo SelectedStreamProfile
        {
            get => Get<StreamProfileInfo>();
            private set
            {
                Set(value);
                // Raises change notifications for every property because FrameRate, Resolution and
                // both flags all depend on the selected profile.
                NotifyAllPropertiesChanged();
            }
        }

        public string FrameRate
        {
            get
            {
                // Yields an empty string while no profile is selected.
                if (SelectedStreamProfile != null)
                {
                    return SelectedStreamProfile.FrameRate;
                }

                return string.Empty;
            }
        }

        public string Resolution
        {
            get
            {
                if (SelectedStreamProfile != null)
                {
                    return SelectedStreamProfile.Resolution;
                }

                return string.Empty;
            }
        }

        public IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; private set; }

        private async Task OpenVideoSettingsDialogAsync()
        {
            Log.Info("ControlEvent - Opening stream quality dialog.");

            var parameters = await GetVideoSettingsDialogParametersAsync();

            // A null result means fetching the camera configuration failed, so no dialog is shown.
            if (parameters == null)
            {
                return;
            }

            var viewModel = provider(parameters);
            VideoSettingsDialogViewModel = viewModel;

            // ShowDialog returns a nullable bool; only an explicit true applies the edits, while
            // false or null keep the old profiles.
            var result = viewService.ShowDialog<VideoSettingsDialog>(this, viewModel);

            if (result == true)
            {
                var highStreamProfile = viewModel.GetNewHighStreamProfile();
                var lowStreamProfile = viewModel.GetNewLowStreamProfile();

                StreamProfileInfo high = new StreamProfileInfo(Resources.StreamProfileQuality_High, highStreamProfile);
                StreamProfileInfo low = new StreamProfileInfo(Resources.StreamProfileQuality_Low, lowStreamProfile);

                // The current high or low choice is kept; only the profile objects behind it are
                // replaced by new ones wrapped with the same display names.
                SelectedStreamProfile = IsHighProfileSelected ? high : low;
                HighStreamProfile = high;
                LowStreamProfile = low;
            }
        }

        private async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync()
        {
            try
            {
                // Runs the retrieval task under a progress dialog with a title, a progress message
                // and a text for when the configuration cannot be read.
                return await progressService.ShowProgressDialogAsync(this,
                                                                     RetrieveVideoSettingsParametersAsync(),
                                                                     Resources.VideoSettingsDialog_ProgressTitle,
                                                                     Resources.VideoSettingsDialog_Progress,
                                                                     Resources.VideoSettingsDialog_CouldNotGetCameraConfiguration);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get video settings dialog parameters from {0}, {1}", vapixCamera, ex);
                return null;
            }
        }

        private Task<VideoSettingsDialogParameters> RetrieveVideoSettingsParametersAsync()
        {
            // Sends the current high and low profiles, so after an earlier confirmed edit the
            // dialog starts from the edited profiles.
            return videoSettingsDialogService.GetVideoSettingsDialogParametersAsync(camera, vapixCamera, HighStreamProfile.Profile, LowStreamProfile.Profile, resolutions, true);
        }

        private void CreateProfiles(IEnumerable<StreamProfile> availableProfiles)
        {
            // First throws if no available profile has the default name; string.Equals here is
            // ordinal and case-sensitive, and the service is asked for the name again for each
            // profile checked.
            var high = availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultHighProfileName(vapixCamera)));
            var low = availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultLowProfileName(vapixCamera)));

            HighStreamProfile = new StreamProfileInfo(Resources.StreamProfileQuality_High, high);
            LowStreamProfile = new StreamProfileInfo(Resources.StreamProfileQuality_Low, low);
        }
    }
}
