/*
 * Marks a resolution as the low one of a pair. It copies width, height and native flag from the
 * wrapped resolution, reports IsLow true and IsHigh false, and delegates ToString to the wrapped
 * instance.
 */
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class LowResolution : Resolution
    {
        private readonly Resolution resolution;

        public LowResolution(Resolution resolution)
            : base(resolution.Width, resolution.Height, resolution.IsNative)
        {
            this.resolution = resolution;
        }

        public override bool IsHigh
        {
            get { return false; }
        }

        public override bool IsLow
        {
            get { return true; }
        }

        public override string ToString()
        {
            return resolution.ToString();
        }

        protected override string GetAspectRatioSuffix()
        {
            // When the wrapped resolution is a NamedResolution, the suffix is empty; otherwise the
            // base suffix is kept.
            if (resolution is NamedResolution)
            {
                return string.Empty;
            }
            return base.GetAspectRatioSuffix();
        }
    }
}
