/*
 * Bundles the camera, stream quality and shared window commands that the sequence controller hands
 * to its item factory to build one sequence item; the constructor rejects a null camera or command
 * set.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceItemParameters
    {
        public SequenceItemParameters(StreamProfileQuality quality, SequenceWindowCommands sequenceWindowCommands, Camera camera)
        {
            Parameter.RequiresNotNull(sequenceWindowCommands, "sequenceWindowCommands");
            Parameter.RequiresNotNull(camera, "camera");
            Camera = camera;
            Quality = quality;
            Commands = sequenceWindowCommands;
        }

        /// <summary>
        /// The setters are private, so the bundle is fixed once it is built.
        /// </summary>
        public Camera Camera { get; private set; }
        public StreamProfileQuality Quality { get; private set; }
        public SequenceWindowCommands Commands { get; private set; }
    }
}
