using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Video
{
    internal class VideoControlViewModelParameters
    {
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

        public Camera Camera { get; }
        public StreamProfileQuality Quality { get; }
        public bool HasPtzSupport { get; }
        public bool IsInSplit { get; }
        public bool IsInFullScreen { get; }
        public bool IsInSequence { get; }
    }
}
