using System.Collections.Generic;
using System.Threading.Tasks;
using Services.Components.Cameras;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings
{
    /// <summary>
    /// The service used by the video settings dialog.
    /// </summary>
    public interface IVideoSettingsDialogService
    {
        /// <summary>
        /// Gets all the parameters for the video settings dialog.
        /// </summary>
        /// <param name="camera">The camera we want to do a configuration for.</param>
        /// <param name="vapixCamera">The camera we want to do a configuration for.</param>
        /// <param name="highStreamProfile">The high stream profile.</param>
        /// <param name="lowStreamProfile">The low stream profile.</param>
        /// <param name="resolutions">All valid resolutions.</param>
        /// <param name="isStorageSet">True if storage is configured for this camera, false otherwise.</param>
        /// <returns>A task with the retrieved parameters.</returns>
        Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync(Camera camera, VapixCamera vapixCamera, StreamProfile highStreamProfile, StreamProfile lowStreamProfile, IEnumerable<Resolution> resolutions, bool isStorageSet);

        /// <summary>
        /// Apply any changes on the video settings dialog.
        /// </summary>
        /// <param name="camera">The camera we want to do a configuration for.</param>
        /// <param name="isMultiplePortDevice">Whether the camera is a multiple port device.</param>
        /// <param name="isMultipleViewDevice">Whether the camera is a multiple view device.</param>
        /// <param name="isMultistreamingPreviouslyEnabled">Whether the multistreaming profile was previously enabled or not.</param>
        /// <param name="viewModel">Holds the new values for the video settings.</param>
        /// <returns>A task after updating the camera.</returns>
        Task ApplyDialogChangesAsync(Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice, bool isMultistreamingPreviouslyEnabled, IVideoSettingsDialogViewModel viewModel);
    }
}
