/*
 * Prepares the inputs for the video settings dialog and applies what the user chose in it.
 * Preparation asks the action rule service whether multistreaming is supported and, only in that
 * case, whether a low action rule exists, which serves as the previously enabled state. Applying
 * takes that earlier state back in, compares it with the view model's choice, and hands the new
 * stream profiles to the camera configuration service in one call.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Cameras;
    using Configuration.ConfigurationTasks;
    using Media.StreamProfiles;
    using Media.StreamProfiles.Resolutions;
    using ActionRules;
    using Telvonex.Vapix;
    using CameraCompanion.Components.Configuration.Cameras.VideoSettings;


    internal class VideoSettingsDialogService : IVideoSettingsDialogService
    {
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly IActionRuleService actionRuleService;

        public VideoSettingsDialogService(
            ICameraConfigurationService cameraConfigurationService,
            IActionRuleService actionRuleService)
        {
            this.cameraConfigurationService = cameraConfigurationService;
            this.actionRuleService = actionRuleService;
        }

        public async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera, VapixCamera vapixCamera, StreamProfile highStreamProfile, StreamProfile lowStreamProfile, IEnumerable<Resolution> resolutions, bool isStorageSet)
        {
            var isMultistreamingSupported = actionRuleService.IsMultistreamingSupported(vapixCamera, resolutions, isStorageSet);
            // Stays false when multistreaming is unsupported, because the camera is then never
            // queried for a low action rule.
            var isMultistreamingPreviouslyEnabled = false;

            if (isMultistreamingSupported)
            {
                // Passing CancellationToken.None means this query cannot be cancelled.
                isMultistreamingPreviouslyEnabled = await actionRuleService.IsLowActionRulePresentAsync(vapixCamera, System.Threading.CancellationToken.None);
            }

            return new VideoSettingsDialogParameters(camera, vapixCamera, highStreamProfile, lowStreamProfile, resolutions, isMultistreamingSupported, isMultistreamingPreviouslyEnabled);
        }

        public async Task ApplyDialogChangesAsync(Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice, bool isMultistreamingPreviouslyEnabled, IVideoSettingsDialogViewModel viewModel)
        {
            var newHighStreamProfile = viewModel.GetNewHighStreamProfile();
            var newLowStreamProfile = viewModel.GetNewLowStreamProfile();
            var vapixCamera = camera.ToVapixCamera(isMultiplePortDevice, isMultipleViewDevice);

            // True only when the low action rule must change. For example, if multistreaming is
            // supported, was previously false and is now enabled, this gives true. An unsupported
            // camera gives false whatever the view model's flag says.
            var isSwitchingLowActionRuleOnOrOff = (viewModel.IsMultistreamingSupported && (viewModel.IsMultistreamingEnabled != isMultistreamingPreviouslyEnabled));

            await cameraConfigurationService.SetStreamProfilesAndRestartRecordingsAsync(new UpdateStreamProfileParameters
            {
                Camera = camera,
                IsMultistreamingEnabled = viewModel.IsMultistreamingEnabled,
                StreamProfiles = new[] { newHighStreamProfile, newLowStreamProfile },
                VapixCamera = vapixCamera,
                IsSwitchingLowActionRuleOnOrOff = isSwitchingLowActionRuleOnOrOff
            });
        }
    }
}
