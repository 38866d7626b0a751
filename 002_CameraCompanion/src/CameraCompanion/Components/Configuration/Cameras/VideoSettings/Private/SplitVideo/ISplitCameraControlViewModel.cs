using System.Threading.Tasks;
using CameraCompanion.Components.LiveView;
using Services.Components.StreamingSessions;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
    /// <summary>
    /// The model for the camera controls used by the split video control.
    /// </summary>
    internal interface ISplitCameraControlViewModel : ICameraControlViewModel
    {
        /// <summary>
        /// Gets video id.
        /// </summary>
        VideoId VideoId { get; }

        /// <summary>
        /// Change the stream profile for this control.
        /// </summary>
        /// <param name="newResolution">Holds the new resolution.</param>
        /// <param name="newFrameRate">Holds the new frame rate.</param>
        /// <returns>A task describing the process.</returns>
        Task ChangeProfileAsync(Resolution newResolution, int newFrameRate);
    }
}
