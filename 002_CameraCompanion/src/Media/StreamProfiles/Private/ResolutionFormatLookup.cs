using System.Windows;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    /// <summary>
    /// A corridor format is a video turned on its side (higher than wide); a panorama is a video of 8:3.
    /// </summary>
    internal class ResolutionFormatLookup : IResolutionFormatLookup
    {
        public bool IsCorridorOrPanorama(Size resolution)
        {
            if (resolution.Width <= 0 || resolution.Height <= 0)
            {
                return false;
            }

            return resolution.Height > resolution.Width
                || AspectRatioCalculator.Calculate(resolution.Width, resolution.Height) == AspectRatio.EightByThree;
        }
    }
}
