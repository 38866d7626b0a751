using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// Immutable inputs of a video control; the camera is required.
    /// </summary>
    internal class VideoControlViewModelParameters
    {
        /// <summary>
        /// Only this constructor can set IsInSplit or IsInSequence; the other overloads always pass
        /// false for both. Named arguments keep a call from matching the other overloads, whose
        /// leading bools have the same types.
        /// </summary>
        public VideoControlViewModelParameters(Camera camera, StreamProfileQuality quality, bool hasPtzSupport = false, bool isInSplit = false, bool isInFullScreen = false, bool isInSequence = false)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Camera = camera;
            HasPtzSupport = hasPtzSupport;
            Quality = quality;
            IsInSplit = isInSplit;
            IsInFullScreen = isInFullScreen;
            IsInSequence = isInSequence;
        }

        // The callers' named options of the video (full screen, playback, sound, quality mode, scaling, engine): the live
        // view's video and its thumbnails name them; the video control reads only the camera, quality and full screen.
        public VideoControlViewModelParameters(Camera camera, StreamProfileQuality quality, bool hasPtzSupport = false, bool isFullScreen = false, bool isPlayback = false, bool isAudioSupportedOverride = false, bool playSound = true, bool hasHighQualityMode = true, bool isOutputScaled = true, bool usePlaybackEngine = false)
            : this(camera, quality, hasPtzSupport, isInSplit: false, isInFullScreen: isFullScreen, isInSequence: false)
        {
        }

        // The motion detection dialog's named options of its video (the CCTV profile, playing at once, the overlays): the
        // video control reads only the camera and the quality.
        public VideoControlViewModelParameters(Camera camera, StreamProfileQuality quality, bool showCctvProfile, bool isPlaying, bool isClickableOverlayEnabled, bool isOverlayEnabled, bool hasPtzSupport = false)
            : this(camera, quality, hasPtzSupport, isInSplit: false, isInFullScreen: false, isInSequence: false)
        {
        }

        public Camera Camera { get; }
        public StreamProfileQuality Quality { get; }
        public bool HasPtzSupport { get; }
        public bool IsInSplit { get; }
        public bool IsInFullScreen { get; }
        public bool IsInSequence { get; }
    }
}
