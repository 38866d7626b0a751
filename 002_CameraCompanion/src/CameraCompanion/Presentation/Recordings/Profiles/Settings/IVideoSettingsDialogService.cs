/*
 * Service pair around the video settings dialog: one call gathers dialog parameters from the
 * camera, its VapixCamera handle, the current high and low profiles, the available resolutions and
 * whether storage is set; the other writes the dialog's edits back.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using Cameras;
    using Telvonex.Vapix;
    using CameraCompanion.Components.Configuration.Cameras.VideoSettings;


    internal interface IVideoSettingsDialogService
    {
        Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera, VapixCamera vapixCamera, StreamProfile highStreamProfile, StreamProfile lowStreamProfile, IEnumerable<Resolution> resolutions, bool isStorageSet);

        /// <summary>
        /// The view model supplies the edited values; the three flags describe the device layout
        /// and the multistreaming state from before the edit.
        /// </summary>
        Task ApplyDialogChangesAsync(Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice, bool isMultistreamingPreviouslyEnabled, IVideoSettingsDialogViewModel viewModel);
    }
}
