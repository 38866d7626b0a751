/*
 * Serves the video settings dialog at both ends. Before the dialog opens, it gathers the
 * parameters the dialog needs; after the dialog is confirmed, it turns the edited profiles into
 * one update request. Multistreaming support is decided from the camera, the resolutions and the
 * storage flag. Multistreaming counts as enabled only when it is supported and a low action rule
 * is present on the camera. Applying the changes hands the high and low profiles, in that order,
 * to the camera configuration service's update-and-restart call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Services.Components.Cameras;
using Services.Components.Configuration;
using Services.Components.Configuration.Cameras;
using Services.Components.RecordConfiguration;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class VideoSettingsDialogService : IVideoSettingsDialogService
    {
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly IActionRuleService actionRuleService;

        public VideoSettingsDialogService(ICameraConfigurationService cameraConfigurationService, IActionRuleService actionRuleService)
        {
            this.cameraConfigurationService = cameraConfigurationService;
            this.actionRuleService = actionRuleService;
        }

        public async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera, VapixCamera vapixCamera,
                                                                                               StreamProfile highStreamProfile,
                                                                                               StreamProfile lowStreamProfile,
                                                                                               IEnumerable<Resolution> resolutions,
                                                                                               bool isStorageSet)
        {
            var isMultistreamingSupported = actionRuleService.IsMultistreamingSupported(vapixCamera, resolutions, isStorageSet);
            // When multistreaming is unsupported, the enabled flag stays false and the camera is
            // never asked about its low action rule.
            var isMultistreamingEnabled = false;
            if (isMultistreamingSupported)
            {
                var isLowActionRulePresent = await actionRuleService.IsLowActionRulePresentAsync(vapixCamera);
                isMultistreamingEnabled = isLowActionRulePresent;
            }
            
            return new VideoSettingsDialogParameters(camera, vapixCamera, highStreamProfile, lowStreamProfile, resolutions, isMultistreamingSupported, isMultistreamingEnabled);
        }

        public async Task ApplyDialogChangesAsync(Camera camera, 
                                            bool isMultiplePortDevice,
                                            bool isMultipleViewDevice, 
                                            bool isMultistreamingPreviouslyEnabled, 
                                            IVideoSettingsDialogViewModel viewModel)
        {
            var highStreamProfile = viewModel.GetNewHighStreamProfile();
            var lowStreamProfile = viewModel.GetNewLowStreamProfile();

            // Rebuilt here from the port and view flags, because only the plain camera is passed
            // in.
            var vapixCamera = camera.ToVapixCamera(isMultiplePortDevice, isMultipleViewDevice);
            // The switch flag compares the dialog state with the state before it opened.
            // Previously off, now on and supported gives true; on both before and after gives
            // false; unsupported always gives false.
            var parameters = new UpdateStreamProfileParameters
            {
                Camera = camera,
                IsMultistreamingEnabled = viewModel.IsMultistreamingEnabled,
                StreamProfiles = new[] {highStreamProfile, lowStreamProfile},
                VapixCamera = vapixCamera,
                IsSwitchingLowActionRuleOnOrOff = viewModel.IsMultistreamingSupported && viewModel.IsMultistreamingEnabled != isMultistreamingPreviouslyEnabled // Only turn on/off multistreaming if the value changed and only when supported.
            };
            // Awaited, so failures from the update reach the caller.
            await cameraConfigurationService.SetStreamProfilesAndRestartRecordingsAsync(parameters);
        }
    }
}
