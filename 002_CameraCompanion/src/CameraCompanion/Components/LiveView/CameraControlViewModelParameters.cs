using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Components.LiveView
{
    /// <summary>
    /// Immutable settings handed to camera control view model providers. All flags default to
    /// false, so callers pass only the ones they need.
    /// </summary>
    public class CameraControlViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraControlViewModelParameters"/> class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="quality">The stream profile quality.</param>
        /// <param name="hasPtzSupport">Whether the camera supports PTZ.</param>
        /// <param name="isInSplit">Whether the camera is in split view.</param>
        /// <param name="isInFullScreen">Whether the camera is in full screen view.</param>
        /// <param name="isInSequence">Whether the camera is in sequential view.</param>
        public CameraControlViewModelParameters(Camera camera, StreamProfileQuality quality, bool hasPtzSupport = false, bool isMotionDetectionStream = false, bool isInSplit = false, bool isInFullScreen = false, bool isInSequence = false)
        {
            // The camera must not be null. Quality is an enum and is not checked.
            Parameter.RequiresNotNull(camera);

            Camera = camera;
            HasPtzSupport = hasPtzSupport;
            Quality = quality;
            // isMotionDetectionStream comes before isInSplit in the parameter list. Positional
            // callers that set the split, full screen or sequence flags must pass it too.
            IsMotionDetectionStream = isMotionDetectionStream;
            IsInSplit = isInSplit;
            IsInFullScreen = isInFullScreen;
            IsInSequence = isInSequence;
        }

        /// <summary>
        /// Gets the camera.
        /// </summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Gets the stream profile quality.
        /// </summary>
        public StreamProfileQuality Quality { get; private set; }

        /// <summary>
        /// Gets whether the camera has PTZ support.
        /// </summary>
        public bool HasPtzSupport { get; private set; }

        /// <summary>
        /// Gets whether the camera is dedicated to motion detection.
        /// </summary>
        public bool IsMotionDetectionStream { get; private set; }

        /// <summary>
        /// Gets whether the camera is in split view.
        /// </summary>
        public bool IsInSplit { get; private set; }

        /// <summary>
        /// Gets whether the camera is in full screen view.
        /// </summary>
        public bool IsInFullScreen { get; private set; }

        /// <summary>
        /// Gets whether the camera is in sequentialview.
        /// </summary>
        public bool IsInSequence { get; private set; }
    }
}
