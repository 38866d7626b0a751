/*
 * Bundles what a split cell view model is created with: the stream quality, the full-screen
 * commands and an optional starting camera. Commands must not be null. The camera defaults to
 * null, which is how SplitControlViewModel asks for an empty placeholder cell.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    internal class SplitItemParameters
    {
        public SplitItemParameters(
            StreamProfileQuality quality,
            FullScreenWindowCommands fullScreenWindowCommands,
            Camera initialCamera = null)
        {
            Parameter.RequiresNotNull(fullScreenWindowCommands, _ => fullScreenWindowCommands);

            InitialCamera = initialCamera;
            Quality = quality;
            Commands = fullScreenWindowCommands;
        }
        
        public Camera InitialCamera { get; private set; }

        public StreamProfileQuality Quality { get; private set; }
        
        public FullScreenWindowCommands Commands { get; private set; }
    }
}
