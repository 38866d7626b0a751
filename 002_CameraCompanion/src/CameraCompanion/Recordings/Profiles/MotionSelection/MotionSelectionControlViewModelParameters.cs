/*
 * Carries the camera, the recording type and three capability flags into the motion selection view
 * model; all values are fixed once constructed.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.Profiles.MotionSelection
{
    public class MotionSelectionControlViewModelParameters
    {
        public MotionSelectionControlViewModelParameters(Camera camera, bool hasApplicationSupport, bool hasVmd3Support, bool hasPirSupport,
                                                                        RecordingType recordingType)
        {
            // Only the camera is validated; the flags and recording type are taken as given.
            Parameter.RequiresNotNull(camera);

            Camera = camera;
            HasApplicationSupport = hasApplicationSupport;
            HasVmd3Support = hasVmd3Support;
            HasPirSupport = hasPirSupport;
            RecordingType = recordingType;
        }

        public Camera Camera { get; private set; }

        public bool HasApplicationSupport { get; private set; }

        public bool HasVmd3Support { get; private set; }

        public bool HasPirSupport { get; private set; }

        public RecordingType RecordingType { get; private set; }
    }
}
