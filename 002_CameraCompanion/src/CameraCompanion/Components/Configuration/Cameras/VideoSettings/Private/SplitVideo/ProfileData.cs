/*
 * Holds a resolution and frame rate that are checked once in the constructor; the private setters
 * keep the pair fixed from outside after construction.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using Telvonex.Core.Contracts;

  using CameraCompanion.Media.StreamProfiles.Resolutions;


  internal class ProfileData
  {
    public ProfileData(Resolution resolution, int frameRate)
    {
      // Preconditions: the resolution must be neither the unknown value nor null, and the frame
      // rate must be zero or more, so zero is accepted.
      Parameter.Requires(resolution != Resolution.UnknownResolution);
      Parameter.RequiresNotNull(resolution);
      Parameter.Requires(frameRate >= 0);

      Resolution = resolution;
      FrameRate = frameRate;
    }

    public Resolution Resolution { get; private set; }

    public int FrameRate { get; private set; }
  }
}
