/*
 * Picks from a camera's resolutions the best one for a target, optionally for an aspect ratio.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public interface IDesiredResolutionService
    {
        Resolution CalculateBestResolution(IEnumerable<Resolution> cameraResolutions, Resolution targetResolution, AspectRatio desiredAspectRatio = AspectRatio.Unknown);
    }
}
