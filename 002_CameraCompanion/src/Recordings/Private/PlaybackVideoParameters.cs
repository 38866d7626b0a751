using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// What a playback video control view model is made for: the camera, the clip it plays first, the status overlay it
    /// reports to, and whether it is a thumbnail.
    /// </summary>
    internal class PlaybackVideoParameters
    {
        /// <summary>
        /// Everything but isThumbnail must be non-null. The view model reads these without checking
        /// them again.
        /// </summary>
        public PlaybackVideoParameters(IPlaybackStatusControlViewModel statusControlViewModel, Camera camera, RecordingClip recordingClip, bool isThumbnail)
        {
            Parameter.RequiresNotNull(statusControlViewModel, "statusControlViewModel");
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(recordingClip, "recordingClip");

            StatusControlViewModel = statusControlViewModel;
            Camera = camera;
            RecordingClip = recordingClip;
            IsThumbnail = isThumbnail;
        }

        public IPlaybackStatusControlViewModel StatusControlViewModel { get; private set; }

        public Camera Camera { get; private set; }

        public RecordingClip RecordingClip { get; private set; }

        /// <summary>
        /// Chooses the thumbnail frame rate limit and keeps the dewarp keyboard capture off.
        /// </summary>
        public bool IsThumbnail { get; private set; }
    }
}
